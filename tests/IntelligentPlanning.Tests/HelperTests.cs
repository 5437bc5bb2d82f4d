/*
 * Checks the hex encoding round trip of ZipHelper and its input checks, and ListHelper's inclusive
 * number sequence.
 */
using System;
using Utility;
using Xunit;

namespace IntelligentPlanning.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ZipHelperRoundTripsChineseText()
        {
            string text = "开奖号码 12345 一二三";
            string hex = ZipHelper.Encoder(text);
            Assert.Matches("^[0-9A-F]+$", hex);
            Assert.Equal(text, ZipHelper.Decoder(hex));
        }

        [Fact]
        public void ZipHelperRejectsShortOrOddInput()
        {
            // Assert.Throws needs the exact type: a short but even-length input raises a plain
            // Exception, and an odd-length one an ArgumentException.
            Assert.Throws<Exception>(() => ZipHelper.Decoder("5D0000"));
            Assert.Throws<ArgumentException>(() => ZipHelper.Decoder("5D0"));
        }

        [Fact]
        public void ZipHelperAcceptsSpacesInHex()
        {
            string hex = ZipHelper.Encoder("abc");
            // The lookbehind splits after every two characters, so "ABCD" becomes "AB CD".
            string spaced = string.Join(" ", System.Text.RegularExpressions.Regex.Split(hex, "(?<=\\G..)"));
            Assert.Equal("abc", ZipHelper.Decoder(spaced));
        }

        [Fact]
        public void ListHelperIncludesBothEnds()
        {
            Assert.Equal(new[] { "1", "2", "3" }, ListHelper.GenSequenceList(1, 3));
            // A start above the end gives an empty list, not an error.
            Assert.Empty(ListHelper.GenSequenceList(4, 3));
        }
    }
}
