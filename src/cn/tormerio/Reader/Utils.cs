/*
 * Converts between hex text, raw bytes and strings, decoding byte data as code page 936 text. The
 * static constructor registers the code-pages provider that Encoding.GetEncoding(936) needs on
 * .NET Core. Because it runs before any member is first used, callers need no setup. HexStrToInt
 * and HexStrToAsc both parse hex with StrToHexByte and then decode the bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace cn.tormerio.Reader
{
    public static class Utils
    {
        static Utils()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static byte[] StrToHexByte(string hexString)
        {
            // Spaces are dropped so "31 32" and "3132" parse alike; each character pair then
            // becomes one byte, e.g. "1A2B" gives {0x1A, 0x2B}.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0) hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public static int HexStrToInt(string hexstr)
        {
            Encoding unicode = Encoding.Unicode;
            Encoding ansiEncoding = Encoding.GetEncoding(936);
            byte[] ansiBytes = StrToHexByte(hexstr);                                                                          // ANSI Bytes
            // Example: "313233" gives bytes 0x31 0x32 0x33, which decode to "123" and parse to
            // 123; int.Parse throws if the decoded text is not a number.
            byte[] unicodeBytes = Encoding.Convert(ansiEncoding, unicode, ansiBytes, 0, ansiBytes.Length);                 // Perform the conversion from one encoding to the other.
            string res = Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length);

            return int.Parse(res);
        }

        public static string HexStrToAsc(string hexstr)
        {
            Encoding unicode = Encoding.Unicode;
            Encoding ansiEncoding = Encoding.GetEncoding(936);
            byte[] ansiBytes = StrToHexByte(hexstr);                                                                  // ANSI Bytes
            byte[] unicodeBytes = Encoding.Convert(
                ansiEncoding, unicode, ansiBytes, 0, ansiBytes.Length);                                            // Perform the conversion from one encoding to the other.
            string res = Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length);

            return res;
        }
        public static string HexByteToStr(byte[] hexbytes, int bytelen)
        {
            string returnStr = "";
            // Reads only the first bytelen bytes as uppercase two-digit hex without separators,
            // e.g. {0x0A, 0xFF} gives "0AFF"; bytelen must not exceed the array length.
            for (int i = 0; i < bytelen; i++)
            {
                returnStr += string.Format("{0:X2}", hexbytes[i]);
            }
            return returnStr;
        }

        public static string ASCToHexStr(string ascString)
        {
            string returnStr = "";
            for (int i = 0; i < ascString.Length; i++)
            {
                // The cast keeps only each character's low byte, and every byte is followed by a
                // space, so "AB" gives "41 42 ", which StrToHexByte can read back.
                returnStr += string.Format("{0:X2} ", (byte)ascString[i]);
            }
            return returnStr;
        }
    }
}
