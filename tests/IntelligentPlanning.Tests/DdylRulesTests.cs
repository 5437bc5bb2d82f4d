/*
 * Checks DDYL rules that need no platform answer: how entered numbers are rewritten per play, play
 * ids per lottery, one-based position lists, how answer JSON becomes a hint, and how a stored
 * platform prize is scaled to a base prize. Every helper rebuilds the adapter through FrmMain's
 * static members, so tests across classes share that state. The assembly attribute below makes
 * every test in the project run one at a time.
 */
using System.Collections.Generic;
using Xunit;
using static IntelligentPlanning.ConfigurationStatus;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntelligentPlanning.Tests
{
    public class DdylRulesTests
    {
        /// <summary>Creates the program's platform adapter with the lottery chosen, as FrmMain does.</summary>
        internal static PTBase Join(LotteryType pType)
        {
            // The order follows FrmMain: create the adapter, then choose the lottery. The result
            // is the static ptBase, which every caller shares.
            FrmMain.CreatePT();
            FrmMain.configurationStatus.Lottery = GetLottery(pType);
            return FrmMain.ptBase;
        }

        private static string Numbers(LotteryType pType, string playName, string numbers)
        {
            // Numbers are first split by SCPlan.GetPTNumberList, then joined by the adapter in the
            // form the play needs. For example, "13" on a position play becomes ",,13,,", with 13
            // in the third of five slots.
            return Join(pType).GetNumberList(new SCPlan().GetPTNumberList(numbers), playName);
        }

        [Fact]
        public void SscNumbersFollowThePlay()
        {
            Assert.Equal(",,13,,", Numbers(LotteryType.ETHL1FC, "定位胆百位", "13"));
            Assert.Equal("1234", Numbers(LotteryType.ETHL1FC, "后四组选24", "1,2,3,4"));
            Assert.Equal("1,2,3,4", Numbers(LotteryType.ETHL1FC, "后四组选12", "1,2,3,4"));
            Assert.Equal("123", Numbers(LotteryType.ETHL1FC, "前三组三复式", "1,2,3"));
            Assert.Equal("123,456", Numbers(LotteryType.ETHL1FC, "前三直选单式", "123,456"));
            Assert.Equal("12,,3", Numbers(LotteryType.ETHL1FC, "任二直选复式", "12,,3"));
        }

        [Fact]
        public void OtherGroupsNumbersFollowThePlay()
        {
            Assert.Equal("01,02", Numbers(LotteryType.TRX11X5, "任选复式二中二", "01,02"));
            Assert.Equal("01 02 03 04 05 06", Numbers(LotteryType.TRX11X5, "前三直选单式", "01 02 03,04 05 06"));
            Assert.Equal(",,01 02,,,,,,,", Numbers(LotteryType.BAPK10, "定位胆第三名", "01,02"));
            Assert.Equal("01 02", Numbers(LotteryType.BAPK10, "猜冠军猜冠军", "01,02"));
            Assert.Equal(",大,,,,", Numbers(LotteryType.NEWETHLFFC, "大小单双亚军", "大"));
            Assert.Equal("三连号通选", Numbers(LotteryType.ETHLFF3D, "三连号通选三连号通选", "1"));
        }

        [Fact]
        public void PlayIdsAndPositions()
        {
            // The same play name gives a different id on A65FC than on ETHL1FC, so the id depends
            // on the lottery as well as the play.
            Assert.Equal("184", Join(LotteryType.A65FC).GetPlayMethodID(LotteryType.A65FC, "龙虎万千"));
            var pt = Join(LotteryType.ETHL1FC);
            Assert.Equal("149", pt.GetPlayMethodID(LotteryType.ETHL1FC, "龙虎万千"));
            Assert.Equal("306", pt.GetPlayMethodID(LotteryType.ETHL1FC, "新龙虎万千"));
            Assert.Equal("21", pt.GetPlayMethodID(LotteryType.ETHL1FC, "定位胆万位"));
            // Positions go in zero-based and come out one-based: 0, 2, 4 become "1,3,5", and null
            // gives an empty string.
            Assert.Equal("1,3,5", pt.GetRXWZString(new List<int> { 0, 2, 4 }));
            Assert.Equal("", pt.GetRXWZString(null));
        }

        [Fact]
        public void AnswersAreReadAsThePlatformWritesThem()
        {
            var pt = Join(LotteryType.ETHL1FC);
            Assert.True(pt.CheckReturn("{\"Success\":true}", true));
            Assert.Equal("投注成功", pt.GetReturnString("{\"Success\":true}"));
            Assert.Equal("余额不足", pt.GetReturnString("{\"Success\":false,\"ErrorMessage\":\"余额不足\"}"));
            // With no ErrorMessage, the hint falls back to ErrorMessageCode, returned as text.
            Assert.Equal("12", pt.GetReturnString("{\"Success\":false,\"ErrorMessageCode\":12,\"Data\":null}"));
            Assert.True(pt.CheckBreakConnect("请重新登录"));
            Assert.False(pt.CheckBreakConnect("余额不足"));
        }

        [Theory]
        [InlineData("五星直选复式", 196000)]
        [InlineData("前三组三复式", 1960 / 3.0)]
        [InlineData("后二组选复式", 98)]
        [InlineData("五星组选120", 196000 / 120.0)]
        [InlineData("龙虎万千", 1960 / 450.0)]
        [InlineData("大小单双前二大小单双", 7.84)]
        [InlineData("趣味一帆风顺", 1960)]
        public void BasePrizeConvertsThePlatformPrize(string playName, double expected)
        {
            var pt = Join(LotteryType.ETHL1FC);
            // Seeds the platform prize 1960 for this lottery and play. GetPrize scales it per
            // play, for example ×100 to 196000 or ÷450 to about 4.3556, and the result is compared
            // to 6 decimal places.
            pt.PrizeStorage[$"DDYL_ETHL1FC_{playName}"] = "1960";
            Assert.Equal(expected, double.Parse(pt.GetPrize(LotteryType.ETHL1FC, playName)), 6);
        }
    }
}
