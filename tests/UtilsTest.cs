/*
 * Pins down the Utils conversions: hex output with a space after each byte, HexByteToStr using
 * only the first n bytes, and GBK hex decoding.
 */
using System;
using cn.tormerio.Reader;
using Xunit;

namespace IDCardReaderProxy.Tests
{
    public class UtilsTest
    {
        [Fact]
        public void ConvertsHexAndGbkText()
        {
            Assert.Equal("41 42 ", Utils.ASCToHexStr("AB"));
            Assert.Equal(new byte[] { 0x41, 0x42 }, Utils.StrToHexByte(Utils.ASCToHexStr("AB")));
            Assert.Equal("0AFF", Utils.HexByteToStr(new byte[] { 0x0A, 0xFF, 0x01 }, 2));
            Assert.Equal("李宁", Utils.HexStrToAsc("C0EEC4FE"));
            // The hex "3132" decodes to the text "12", which parses as twelve; "4142" decodes to
            // "AB" and fails.
            Assert.Equal(12, Utils.HexStrToInt("3132"));
            Assert.Throws<FormatException>(() => Utils.HexStrToInt("4142"));
        }
    }
}
