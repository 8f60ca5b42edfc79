/*
 * Drives IDReaderService through apiController against a temporary folder named by
 * CARD_READER_DIR. CardReader treats that folder's existence as an open reader, and samid.txt,
 * card.txt and photo.bmp supply its data.
 */
using System;
using System.IO;
using System.Text.Json;
using cn.tormerio.Reader;
using Xunit;

namespace IDCardReaderProxy.Tests
{
    // The tests of one class run one after another, so they may share CARD_READER_DIR.
    public class ReaderTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own unique folder path.
        /// </summary>
        private string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private apiController api = new apiController(new IDReaderService());

        private string Field(string reply, string name)
        {
            return JsonDocument.Parse(reply).RootElement.GetProperty(name).ToString();
        }

        [Fact]
        public void ReportsAReaderThatIsNotConnected()
        {
            Environment.SetEnvironmentVariable("CARD_READER_DIR", dir);
            // The folder does not exist yet, so Open fails and each later action stops at the
            // not-connected check.
            Assert.Equal("开启读卡器失败", Field(api.connect(), "errorMsg"));
            foreach (string reply in new[] { api.readCert(), api.getStatus(), api.getSAMID() })
                Assert.Equal("设备未连接", Field(reply, "errorMsg"));
        }

        [Fact]
        public void ReadsTheCardOnAConnectedReader()
        {
            Environment.SetEnvironmentVariable("CARD_READER_DIR", dir);
            Directory.CreateDirectory(dir);
            // Only the first line of samid.txt is read, so the trailing newline does not reach the
            // SAM id.
            File.WriteAllText(Path.Combine(dir, "samid.txt"), "05.01-1234\n");
            Assert.Equal("0", Field(api.connect(), "resultFlag"));
            Assert.Equal("0", Field(api.getStatus(), "status"));
            Assert.Equal("05.01-1234", Field(api.getSAMID(), "samid"));
            // Without card.txt, ReadCard reports code 1, which the reply carries as this message.
            Assert.Equal("识别不到身份证", Field(api.readCert(), "errorMsg"));

            string[] names = { "partyName", "gender", "nation", "bornDay", "certAddress", "certNumber", "certOrg", "effDate", "expDate" };
            string[] fields = { "李宁", "2", "汉", "19630315", "柳州市", "450200196303150000", "柳州市公安局", "20200101", "20400101" };
            File.WriteAllLines(Path.Combine(dir, "card.txt"), fields);
            // The bytes 42 4D FF encode in Base64 as "Qk3/". The fingerprint files are absent and
            // come through as empty arrays.
            File.WriteAllBytes(Path.Combine(dir, "photo.bmp"), new byte[] { 0x42, 0x4D, 0xFF });
            JsonElement card = JsonDocument.Parse(api.readCert()).RootElement.GetProperty("resultContent");
            for (int i = 0; i < names.Length; i++)
                Assert.Equal(fields[i], card.GetProperty(names[i]).ToString());
            // Gender goes through the hex-to-int path, so it arrives as a JSON number rather than
            // a string.
            Assert.Equal(JsonValueKind.Number, card.GetProperty("gender").ValueKind);
            Assert.Equal("Qk3/", card.GetProperty("identityPic").GetString());

            // An action that throws is answered with the error it threw.
            fields[1] = "x";
            File.WriteAllLines(Path.Combine(dir, "card.txt"), fields);
            // The gender "x" becomes hex "78", which HexStrToInt rejects. Dispatch answers with
            // that exception's message, which is compared here with the message thrown directly.
            Assert.Equal(Assert.Throws<FormatException>(() => Utils.HexStrToInt("78")).Message, Field(api.Dispatch("readCert"), "errorMsg"));

            // Removing the folder makes GetStatus return 1 while the service still counts as
            // connected, so the reply succeeds and carries status 1.
            Directory.Delete(dir, true);
            Assert.Equal("0", Field(api.getStatus(), "resultFlag"));
            Assert.Equal("1", Field(api.getStatus(), "status"));
            api.disconnect();
            // After disconnect, the connected flag is false again, so reading stops before the
            // reader is touched.
            Assert.Equal("设备未连接", Field(api.readCert(), "errorMsg"));
        }
    }
}
