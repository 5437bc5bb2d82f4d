/*
 * Tests the DDYL adapter's calls against the in-process platform from StandIn. It covers login and
 * its refusals, the captcha, question and one-time code steps answered through dialogs, token
 * refresh and logout, prize lookup with its cache, and bets that change a balance or are refused.
 * Accounts, tokens and captchas are read straight from Platform to compare with what the adapter
 * saw. Tests that change Platform data restore it in finally, because later tests log in to the
 * same accounts.
 */
using System.Linq;
using System.Windows.Forms;
using PlatformStandIn;
using Xunit;
using static IntelligentPlanning.ConfigurationStatus;

namespace IntelligentPlanning.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void LoginThenBalanceNeedsTheToken()
        {
            var pt = StandIn.Login(LotteryType.ETHL1FC);
            pt.GetAccountsMem(LotteryType.ETHL1FC, pt.accountFunc.scAccountData);
            Assert.Equal(StandIn.Balance(), pt.accountFunc.scAccountData.BankBalance);
            // Login leaves the issued token in HttpHelper.BetsToken, and the platform still holds
            // it.
            Assert.True(Platform.Tokens.ContainsKey(HttpHelper.BetsToken));
        }

        [Theory]
        [InlineData("player1", "wrong", "账号或者密码错误")]
        [InlineData("locked1", "pass123", "帐号被封锁")]
        public void LoginRefusals(string pID, string pW, string expected)
        {
            string hint = "";
            Assert.False(StandIn.Join(LotteryType.ETHL1FC).WebLoginMain(pID, pW, ref hint));
            Assert.Equal(expected, hint);
        }

        [Fact]
        public void LoginWhenThePlatformDoesNotAnswer()
        {
            string hint = "";
            // FreePort releases the port it found, so nothing listens there and the request gets
            // no answer.
            Assert.False(StandIn.Join(LotteryType.ETHL1FC, $"http://dd.platform.test:{StandIn.FreePort()}").WebLoginMain("player1", "pass123", ref hint));
            Assert.Equal("平台无回应,请稍后再试", hint);
        }

        [Fact]
        public void LoginWithCaptchaQuestionAndGoogleCode()
        {
            string hint = "";
            // The answer thread starts before the login call, so it is already polling when the
            // dialog opens. Single fails unless the platform issued exactly one captcha.
            StandIn.AnswerDialog(form =>
            {
                Assert.NotNull(((PictureBox)form.Controls["picImage"]).Image);
                return Platform.Captchas.Values.Single();
            });
            Assert.True(StandIn.Join(LotteryType.ETHL1FC).WebLoginMain("captcha1", "pass123", ref hint), hint);

            // Answers only when the dialog text carries the expected value; any other dialog gets
            // an empty answer.
            StandIn.AnswerDialog(form => form.Text.Contains("127.0.0.9") ? "上海" : "");
            Assert.True(StandIn.Join(LotteryType.ETHL1FC).WebLoginMain("question1", "pass123", ref hint), hint);
            StandIn.AnswerDialog(form => "北京");
            Assert.False(StandIn.Join(LotteryType.ETHL1FC).WebLoginMain("question1", "pass123", ref hint));
            Assert.Equal("异地校验失败", hint);

            // A time-based code from the account's secret at the current UTC time; the fixed
            // 000000 below is refused.
            StandIn.AnswerDialog(form => Platform.Totp("JBSWY3DPEHPK3PXP", System.DateTime.UtcNow));
            Assert.True(StandIn.Join(LotteryType.ETHL1FC).WebLoginMain("google1", "pass123", ref hint), hint);
            Assert.True(Platform.Tokens.ContainsKey(HttpHelper.BetsToken));
            StandIn.AnswerDialog(form => "000000");
            Assert.False(StandIn.Join(LotteryType.ETHL1FC).WebLoginMain("google1", "pass123", ref hint));
            Assert.Equal("谷歌验证失败", hint);
        }

        [Fact]
        public void RefreshReplacesTheToken()
        {
            var pt = StandIn.Login(LotteryType.ETHL1FC);
            string old = HttpHelper.BetsToken;
            pt.DoRefreshToken();
            Assert.NotEqual(old, HttpHelper.BetsToken);
            Assert.True(Platform.Tokens.ContainsKey(HttpHelper.BetsToken));
            Assert.False(Platform.Tokens.ContainsKey(old));
        }

        [Fact]
        public void PrizeOfPlainAndMixedPlaysIsCached()
        {
            var pt = StandIn.Login(LotteryType.ETHL1FC);
            Assert.Equal("196000", pt.GetPrize(LotteryType.ETHL1FC, "五星直选复式"));
            // A mixed play answers with two prizes joined by a colon.
            Assert.Equal("650:325", pt.GetPrize(LotteryType.ETHL1FC, "前三混合组选"));
            // The answer stays the same after the rebate changes, which shows the first answer
            // came from the cache.
            Platform.Data.Accounts[0].Rebate = 5;
            try
            {
                Assert.Equal("650:325", pt.GetPrize(LotteryType.ETHL1FC, "前三混合组选"));
                // a prize the platform did not answer is not cached: the next one is the platform's
                string line = pt.PTLine;
                // A port with no listener makes the lookup fail and return an empty string, and
                // nothing is cached.
                pt.PTLine = $"http://dd.platform.test:{StandIn.FreePort()}";
                Assert.Equal("", pt.GetPrize(LotteryType.ETHL1FC, "定位胆万位"));
                pt.PTLine = line;
                // With the line restored, the prize is fetched again and reflects rebate 5.
                Assert.Equal("19", pt.GetPrize(LotteryType.ETHL1FC, "定位胆万位"));
            }
            finally
            {
                Platform.Data.Accounts[0].Rebate = 8;
            }
        }

        [Fact]
        public void BetsTakeTheStakeFromTheBalance()
        {
            var pt = StandIn.Login(LotteryType.ETHL1FC);
            double before = StandIn.Balance();
            string hint = "";
            // Money 2 at 3 times takes 6.
            Assert.True(pt.BetsMain(StandIn.Plan(LotteryType.ETHL1FC, "定位胆万位", "13", 2, 3), ref hint), hint);
            Assert.Equal(before - 6, StandIn.Balance());

            pt = StandIn.Login(LotteryType.TRX11X5);
            Assert.True(pt.BetsMain(StandIn.Plan(LotteryType.TRX11X5, "任选复式二中二", "01,02"), ref hint), hint);
            // It is the same account, player1, so one more bet of 2 × 1 brings the total drop to
            // 8.
            Assert.Equal(before - 8, StandIn.Balance());
        }

        [Fact]
        public void RefusedBetsAndABrokenSession()
        {
            var pt = StandIn.Login(LotteryType.ETHL1FC);
            string hint = "";
            var plan = StandIn.Plan(LotteryType.ETHL1FC, "定位胆万位", "13");
            // An expect the platform does not accept, in the dashed form.
            plan.CurrentExpect = "19990101-0001";
            Assert.False(pt.BetsMain(plan, ref hint));
            Assert.Equal("期号错误或已封单", pt.GetReturnString(hint));
            // 100000 times costs more than the balance covers.
            Assert.False(pt.BetsMain(StandIn.Plan(LotteryType.ETHL1FC, "定位胆万位", "13", 2, 100000), ref hint));
            Assert.Equal("余额不足", pt.GetReturnString(hint));
            // Neither refusal counts as a broken session.
            Assert.False(pt.IsBreakConnect);

            // With every token dropped, the next bet's answer is read as a lost login, which sets
            // IsBreakConnect.
            Platform.Tokens.Clear();
            Assert.False(pt.BetsMain(StandIn.Plan(LotteryType.ETHL1FC, "定位胆万位", "13"), ref hint));
            Assert.True(pt.IsBreakConnect);
        }

        [Fact]
        public void BetOnAVRLottery()
        {
            var pt = StandIn.Login(LotteryType.A65FC);
            double before = StandIn.Balance();
            Assert.True(pt.VRWebLoginMain(LotteryType.A65FC));
            Assert.True(pt.IsLoginVR);
            // The bets line swaps the "dd." host prefix for "vr." and adds the VR confirm path.
            Assert.Equal($"{StandIn.Line.Replace("dd.", "vr.")}/vr/v/api/Bet/Confirm", pt.GetBetsLine(LotteryType.A65FC));
            string hint = "";
            Assert.True(pt.BetsMain(StandIn.Plan(LotteryType.A65FC, "龙虎万千", "龙"), ref hint), hint);
            Assert.Equal(before - 2, StandIn.Balance());
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            var pt = StandIn.Login(LotteryType.ETHL1FC);
            string token = HttpHelper.BetsToken;
            pt.QuitPT();
            Assert.False(Platform.Tokens.ContainsKey(token));
            string html = "";
            // A raw POST after logout gets an answer that CheckBreakConnect reads as a lost login.
            HttpHelper.GetResponse(ref html, pt.GetAccountsMemLine(LotteryType.ETHL1FC), "POST", "", "", 10000);
            Assert.True(pt.CheckBreakConnect(html));
        }
    }
}
