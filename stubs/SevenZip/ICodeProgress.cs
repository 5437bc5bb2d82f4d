/*
 * Stand-in for the LZMA SDK's SevenZip.ICodeProgress, which no NuGet package serves: only the
 * type that ZipHelper passes (as null) to the coders.
 */
namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}
