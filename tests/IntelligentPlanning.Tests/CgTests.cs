/*
 * Runs the DDYL adapter against the in-process platform from StandIn on an up/down lottery and a
 * CG game. It covers login, prize, a bet that moves the balance, a bet on a refused expect, and a
 * login that fails when the platform has no entry for the CG game.
 */
using PlatformStandIn;
using Xunit;
using static IntelligentPlanning.ConfigurationStatus;

namespace IntelligentPlanning.Tests
{
    public class CgTests
    {
        [Fact]
        public void LoginPrizeAndBetOnAnUpDownLottery()
        {
            var pt = StandIn.Login(LotteryType.BABTLINE1FC);
            Assert.Equal("1.96", pt.GetPrize(LotteryType.BABTLINE1FC, "涨跌"));
            double before = StandIn.Balance();
            string hint = "";
            // The stake is money times times: 2 × 2 takes 4 from the balance checked below.
            Assert.True(pt.BetsMain(StandIn.Plan(LotteryType.BABTLINE1FC, "涨跌", "涨", 2, 2), ref hint), hint);
            Assert.Equal("投注成功", pt.GetReturnString(hint));
            Assert.Equal(before - 4, StandIn.Balance());

            var plan = StandIn.Plan(LotteryType.BABTLINE1FC, "涨跌", "跌");
            plan.CurrentExpect = "199901010001";
            Assert.False(pt.BetsMain(plan, ref hint));
            Assert.Equal("期号错误或已封单", pt.GetReturnString(hint));
        }

        [Fact]
        public void LoginFailsWhenTheCgGameSaysNo()
        {
            // Removing the game's entry makes the CG login step fail, and finally puts back the
            // value that the other tests log in with.
            Platform.Data.CgGames.Remove("bakline5fc");
            try
            {
                string hint = "";
                Assert.False(StandIn.Join(LotteryType.BABTLINE5FC).WebLoginMain("player1", "pass123", ref hint));
                Assert.Equal("CG游戏登入失败，请确认", hint);
            }
            finally
            {
                Platform.Data.CgGames["bakline5fc"] = "104";
            }
        }
    }
}
