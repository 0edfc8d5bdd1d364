using System;
using System.Collections.Generic;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Turns hex text into bytes for the smart-card commands, for example "FFFF" into 0xFF 0xFF.
    /// </summary>
    public static class HexToBytenByteToHex
    {
        /// <summary>
        /// Characters that are not hex digits are skipped and counted in discarded; a last odd
        /// digit is dropped too.
        /// </summary>
        public static byte[] GetBytes(string hexString, out int discarded)
        {
            discarded = 0;
            List<char> digits = new List<char>();
            foreach (char c in hexString)
            {
                if (Uri.IsHexDigit(c))
                    digits.Add(c);
                else
                    discarded++;
            }
            if (digits.Count % 2 != 0)
            {
                discarded++;
                digits.RemoveAt(digits.Count - 1);
            }
            byte[] bytes = new byte[digits.Count / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(new string(new[] { digits[2 * i], digits[2 * i + 1] }), 16);
            return bytes;
        }
    }
}
