/*
 * The request and answer shapes of the 鼎点 platform that DDYL sends and parses.
 */
using System;
using System.Collections.Generic;

namespace IntelligentPlanning.Games
{
    /// <summary>
    /// BetTypeInfos is keyed by the platform's play ID.
    /// </summary>
    public class GameInfo
    {
        /// <summary>保底赔率</summary>
        public double FloorOdds { get; set; }
        /// <summary>玩法ID → 玩法信息</summary>
        public Dictionary<string, BetTypeInfo> BetTypeInfos { get; set; }
    }

    public class BetTypeInfo
    {
        /// <summary>是否开放</summary>
        public bool State { get; set; }
        /// <summary>
        /// Awards holds one entry per key the platform returns.
        /// </summary>
        public Dictionary<string, Award> Awards { get; set; }
    }

    public class Award
    {
        /// <summary>返点扣减</summary>
        public double PrizeDiscount { get; set; }
        /// <summary>无分红直属代理的返点扣减</summary>
        public double PrizeDiscount2 { get; set; }
    }

    /// <summary>
    /// Newtonsoft writes property names as they are, so request classes such as this one keep the
    /// exact casing the platform's JSON uses.
    /// </summary>
    public class DdCgLoginRequest
    {
        public string gameCode { get; set; }
        public string gameType { get; set; }
    }

    public class DdCgLoginResponse
    {
        public bool Success { get; set; }
        public string LoginUrl { get; set; }
    }

    /// <summary>
    /// On reading, Newtonsoft matches JSON keys to these properties without regard to case, so the
    /// answer's casing may differ from the names here.
    /// </summary>
    public class DdLoginResult
    {
        public int Result { get; set; }
        public string AuthToken { get; set; }
        public DdDifferentIP DifferentIP { get; set; }
        public List<DdAuthQuestion> AuthQuestions { get; set; }
    }

    public class DdDifferentIP
    {
        public string IP { get; set; }
        public DateTime Date { get; set; }
        public string CurrentIP { get; set; }
    }

    public class DdAuthQuestion
    {
        public int AuthQuestion { get; set; }
        public string AuthQuestionStr { get; set; }
    }

    /// <summary>
    /// The only constructor takes all three values; the object is serialized as AuthToken, Answer
    /// and QuestionType.
    /// </summary>
    public class AuthRequest
    {
        public AuthRequest(string authToken, string answer, int questionType)
        {
            AuthToken = authToken;
            Answer = answer;
            QuestionType = questionType;
        }

        public string AuthToken { get; set; }
        public string Answer { get; set; }
        public int QuestionType { get; set; }
    }

    /// <summary>
    /// Each field name maps to an array, so one field can carry several messages.
    /// </summary>
    public class ValidationErrorResponse
    {
        /// <summary>字段 → 错误信息</summary>
        public Dictionary<string, string[]> Errors { get; set; }
    }

    public class DdCaptchaData
    {
        /// <summary>验证码令牌</summary>
        public string Data { get; set; }
        public string ImageBase64Str { get; set; }
    }

    /// <summary>
    /// The captcha travels inside the login body as the nested GraphicsCaptcha object.
    /// </summary>
    public class DdLoginInput
    {
        public string LoginId { get; set; }
        public string Password { get; set; }
        public DdLoginGraphicsCaptcha GraphicsCaptcha { get; set; }
    }

    public class DdLoginGraphicsCaptcha
    {
        public string Data { get; set; }
        public string ImageBase64 { get; set; }
        public string Code { get; set; }
    }
}
