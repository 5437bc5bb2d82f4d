/*
 * Shared helpers: text between markers, MD5, the input dialog (with the captcha picture), lottery
 * names, play name rules, and list joining.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace IntelligentPlanning
{
    public static class CommonMethod
    {
        /// <summary>取第一个pStart与其后第一个pEnd之间的文本,没有为空</summary>
        public static string GetMidString(string pText, string pStart, string pEnd)
        {
            // Ordinal matching ignores culture. For GetMidString("a[x]b", "[", "]"), "[" is found
            // at 1 and start moves to 2; "]" is then found at 3, so the result is "x".
            int start = pText.IndexOf(pStart, StringComparison.Ordinal);
            if (start < 0) return "";
            start += pStart.Length;
            // The end marker is searched only from the end of the start marker, so an end marker
            // earlier in the text is ignored; if none follows, the result is empty.
            int end = pText.IndexOf(pEnd, start, StringComparison.Ordinal);
            return end < 0 ? "" : pText.Substring(start, end - start);
        }

        /// <summary>32位小写MD5(UTF-8)</summary>
        public static string MD5(string pText)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Each of the 16 digest bytes becomes two lowercase hex digits, giving 32
                // characters.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(pText)).Select(t => t.ToString("x2")));
            }
        }

        /// <summary>
        /// 输入框:提示、标题、图片(验证码,base64)和输入框,返回输入的内容
        /// </summary>
        /// <param name="pPassword">输入内容显示为*</param>
        public static string ShowInputBoxString(string pPrompt, string pDefault, string pTitle, bool pPassword = false, string pImageBase64 = "")
        {
            using (Form form = new Form())
            {
                form.Text = pTitle;
                form.Width = 420;
                form.Height = 220;
                form.StartPosition = FormStartPosition.CenterScreen;
                Label label = new Label { Text = pPrompt, Left = 10, Top = 10, Width = 380 };
                // The text box sits at top 100, below the picture's area (top 35, height 60), so
                // the captcha never covers it.
                TextBox textBox = new TextBox { Name = "txtInput", Text = pDefault, Left = 10, Top = 100, Width = 280, UseSystemPasswordChar = pPassword };
                Button button = new Button { Text = "确定", Left = 300, Top = 98, DialogResult = DialogResult.OK };
                form.Controls.AddRange(new Control[] { label, textBox, button });
                form.AcceptButton = button;
                // The picture is added only when pImageBase64 has content. Text that is not valid
                // base64 makes Convert.FromBase64String throw before the dialog opens.
                if (!string.IsNullOrEmpty(pImageBase64))
                {
                    PictureBox pictureBox = new PictureBox { Name = "picImage", Left = 10, Top = 35, Width = 200, Height = 60, SizeMode = PictureBoxSizeMode.Zoom };
                    pictureBox.Image = Image.FromStream(new MemoryStream(Convert.FromBase64String(pImageBase64)));
                    form.Controls.Add(pictureBox);
                }
                // ShowDialog blocks until the form closes. The typed text is returned however the
                // form is closed, including the close box, not only through the OK button.
                form.ShowDialog();
                return textBox.Text;
            }
        }

        public static string GetPTLotteryName(ConfigurationStatus.LotteryType pType)
        {
            // GetLottery uses First, so a type absent from Lotteries.json throws here instead of
            // returning a name.
            return ConfigurationStatus.GetLottery(pType).Name;
        }

        /// <summary>单式或和值玩法</summary>
        public static bool IsContainRangeOrSingle(string playName)
        {
            return playName.Contains("单式") || playName.Contains("和值");
        }

        /// <summary>任选玩法</summary>
        public static bool IsRXWZType(string playName)
        {
            // Any play name whose first character is 任 counts, e.g. 任三直选.
            return playName.StartsWith("任");
        }

        /// <summary>组选玩法</summary>
        public static bool IsGroupType(string playName)
        {
            // Plain substring tests: a name containing 组选 anywhere, such as 混合组选, also counts.
            return playName.Contains("组三") || playName.Contains("组六") || playName.Contains("组选");
        }

        /// <summary>PK10复式玩法(不是定位胆、猜冠军)</summary>
        public static bool IsCompoundType(string playName)
        {
            return playName.Contains("复式");
        }

        /// <summary>第三名…第十名的名次</summary>
        public static int GetNumByPlayName(string playName)
        {
            // Position i maps to place i + 3, so 三 at 0 gives 3 and 十 at 7 gives 10. Names are
            // checked in order and the first match wins. No match, including 第一名 and 第二名, returns
            // -1.
            string[] names = { "三", "四", "五", "六", "七", "八", "九", "十" };
            for (int i = 0; i < names.Length; i++)
            {
                if (playName.Contains("第" + names[i] + "名")) return i + 3;
            }
            return -1;
        }

        public static string ConvertListStringToString(List<string> pList, string pSeparator = "")
        {
            return string.Join(pSeparator, pList);
        }

        public static string ConvertArray(int[] pArray)
        {
            // Example: {1, 2, 3} becomes "1,2,3"; an empty array gives an empty string.
            return string.Join(",", pArray);
        }
    }
}
