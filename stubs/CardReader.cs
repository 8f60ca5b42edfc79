// Stand-in for the ID card reader device and its driver, which are not on these machines.
// The reader is plugged in while the folder named by CARD_READER_DIR exists; see README.md.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace cn.tormerio.Reader
{
    /// <summary>
    /// 作用：模拟身份证读卡器，文本以GBK字节交出
    /// </summary>
    public class CardReader
    {
        private const int Version = 1;
        private const int NotFound = 1;
        private static Encoding gbk = CodePagesEncodingProvider.Instance.GetEncoding(936);

        private static string FileIn(string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("CARD_READER_DIR") ?? "", name);
        }

        public bool Open(int port)
        {
            return Directory.Exists(FileIn(""));
        }

        public void Close()
        {
        }

        public int GetStatus(out int version)
        {
            version = Version;
            return Open(0) ? 0 : NotFound;
        }

        public int ReadSamid(out byte[] samid)
        {
            samid = File.Exists(FileIn("samid.txt")) ? gbk.GetBytes(File.ReadLines(FileIn("samid.txt")).First()) : null;
            return samid != null ? 0 : NotFound;
        }

        // text: name, gender code, nation, birth date, address, ID number, authority, valid from, valid to.
        public int ReadCard(int port, out byte[][] text, out byte[] photo, out byte[] finger1, out byte[] finger2)
        {
            text = File.Exists(FileIn("card.txt")) ? File.ReadLines(FileIn("card.txt")).Take(9).Select(gbk.GetBytes).ToArray() : null;
            photo = ReadFile("photo.bmp");
            finger1 = ReadFile("finger1.dat");
            finger2 = ReadFile("finger2.dat");
            return text != null ? 0 : NotFound;
        }

        private static byte[] ReadFile(string name)
        {
            return File.Exists(FileIn(name)) ? File.ReadAllBytes(FileIn(name)) : new byte[0];
        }
    }
}
