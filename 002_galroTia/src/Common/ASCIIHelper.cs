/*
 * Converts between a single character and its ASCII code, each method handling only one byte or
 * character.
 */
using System;
using System.Text;

namespace galroTia.Common
{
    public class ASCIIHelper
    {
        /// <summary>
        /// 数字转字符
        /// </summary>
        /// <param name="number">数字</param>
        /// <returns>转换后的英文字符</returns>
        public static string NunberToChar(int number)
        {
            int i = number;//英文在ascll中65-122
            System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            // The int is cast to a byte, so only its low 8 bits survive: 321 becomes 65 and yields
            // "A".
            byte[] ByteArray = new byte[] { (byte)i };
            return asc.GetString(ByteArray);
        }

        /// <summary>
        /// 转换为ASCII码
        /// </summary>
        /// <param name="English">英文字符</param>
        /// <returns>转换后的ASCII码</returns>
        public static string CharToNumber(string English)
        {
            byte[] asciiBytes = new byte[1];
            asciiBytes = System.Text.Encoding.ASCII.GetBytes(English);
            // Only the first character is used; an empty string throws here.
            int number = (int)asciiBytes[0];
            return Convert.ToString(number);
        }
    }
}
