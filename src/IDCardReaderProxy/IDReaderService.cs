/*
 * Wraps one CardReader and records whether it was opened, so each action returns -1 while
 * unconnected and otherwise passes on the reader's own code. Text fields arrive as GBK bytes and
 * become strings by way of a hex string, and the photo and fingerprint bytes become Base64.
 */
using System;
using cn.tormerio.Reader;

namespace IDCardReaderProxy
{
    /// <summary>
    /// 作用：驱动身份证读卡器，并把读出的数据解码成文本
    /// </summary>
    public class IDReaderService
    {
        private CardReader reader = new CardReader();
        private bool connected;

        public bool DoConnect(int port)
        {
            connected = reader.Open(port);
            return connected;
        }

        public void DoDisConnect()
        {
            reader.Close();
            connected = false;
        }

        public int DoReadCert(int iPort, out string name, out string sex, out string nation, out string bornday, out string address, out string identityid,
            out string depart, out string startdate, out string enddate, out string identitypic, out string identityfinger1, out string identityfinger2)
        {
            // Out parameters must be set on every path, so all twelve start empty and stay empty
            // on either failure return.
            name = sex = nation = bornday = address = identityid = depart = startdate = enddate = identitypic = identityfinger1 = identityfinger2 = "";
            if (!connected)
                return -1;

            int r = reader.ReadCard(iPort, out byte[][] text, out byte[] photo, out byte[] finger1, out byte[] finger2);
            if (r != 0)
                return r;

            name = Decode(text[0]);
            // The gender code is a number, which apiController puts in the JSON bare.
            sex = Utils.HexStrToInt(Utils.HexByteToStr(text[1], text[1].Length)).ToString();
            nation = Decode(text[2]);
            bornday = Decode(text[3]);
            address = Decode(text[4]);
            identityid = Decode(text[5]);
            depart = Decode(text[6]);
            startdate = Decode(text[7]);
            enddate = Decode(text[8]);
            // An absent image or fingerprint file comes back from the reader as an empty array, so
            // it gives an empty Base64 string.
            identitypic = Convert.ToBase64String(photo);
            identityfinger1 = Convert.ToBase64String(finger1);
            identityfinger2 = Convert.ToBase64String(finger2);
            return 0;
        }

        public int DoGetStatus(out int ver)
        {
            ver = 0;
            if (!connected)
                return -1;

            return reader.GetStatus(out ver);
        }

        public int DoGetSamid(out string samid)
        {
            samid = "";
            if (!connected)
                return -1;

            int r = reader.ReadSamid(out byte[] bytes);
            if (r == 0)
                samid = Decode(bytes);
            return r;
        }

        public void DoException(string res)
        {
            // The "exception:" prefix is what ServerTest looks for among the raised events after a
            // failed dispatch.
            TestEvent.OnEvent("exception:" + res);
        }

        private static string Decode(byte[] gbkBytes)
        {
            // The bytes are written out as a hex string, and HexStrToAsc decodes that hex back as
            // GBK text, as UtilsTest checks.
            return Utils.HexStrToAsc(Utils.HexByteToStr(gbkBytes, gbkBytes.Length));
        }
    }
}
