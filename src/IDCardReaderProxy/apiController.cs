/*
 * Exposes ID card reader operations as string-returning actions whose replies are hand-built JSON
 * text carrying a resultFlag of 0 on success or -1 on failure, plus an errorMsg. Each device
 * action calls the IDReaderService passed to the constructor and logs the outcome through
 * TestEvent.OnEvent. It then maps the service's boolean or integer result onto one of several
 * fixed reply strings. readCert, getStatus and getSAMID answer with the not-connected reply when
 * the service returns -1.
 */
using WebSocketServer;

namespace IDCardReaderProxy
{
    /// <summary>
    /// 作用：提供基于JSON的服务接口
    /// </summary>
    public class apiController : Controller
    {
        /// <summary>
        /// Set once by the constructor and shared by every action, so all requests act on the same
        /// reader state.
        /// </summary>
        private IDReaderService idreaderService;

        public apiController(IDReaderService _service)
        {
            idreaderService = _service;
        }

        public string connect()
        {
            // connect always opens the fixed port 1001; readCert passes its own fixed value 6
            // rather than reusing this one.
            int port = 1001;
            string ret0 = "{\"resultFlag\":0,\"errorMsg\":\"\"}";
            string ret1 = "{\"resultFlag\":-1,\"errorMsg\":\"开启读卡器失败\"}";

            bool ret = idreaderService.DoConnect(port);
            TestEvent.OnEvent("connect:" + ret + ",port:" + port);

            if (ret == true)
                return ret0;
            else
                return ret1;
        }

        public string disconnect()
        {
            string ret0 = "{\"resultFlag\":0,\"errorMsg\":\"\"}";

            // The service call's outcome is not checked, so disconnect reports success
            // unconditionally.
            idreaderService.DoDisConnect();
            TestEvent.OnEvent("disconnect");

            return ret0;
        }

        public string readCert()
        {
            int iPort = 6;
            string name, sex, nation, bornday, address, identityid, depart, startdate, enddate, identitypic, identityfinger1, identityfinger2;
            name = sex = nation = bornday = address = identityid = depart = startdate = enddate = identitypic = identityfinger1 = identityfinger2 = "";
            string ret1 = "{\"resultFlag\":-1,\"errorMsg\":\"设备未连接\",\"status\":1}";
            string ret2 = "{\"resultFlag\":-1,\"errorMsg\":\"识别不到身份证\"}";

            int r = idreaderService.DoReadCert(iPort, out name, out sex, out nation, out bornday, out address, out identityid,
                out depart, out startdate, out enddate, out identitypic, out identityfinger1, out identityfinger2);

            TestEvent.OnEvent("readCert:" + iPort + ", ret:" + r);

            // Built before r is checked but returned only when r is 0; field values are
            // concatenated as they come from the service, and gender is written without quotes.
            string ret0 = "{\"resultFlag\":0,\"errorMsg\":\"\",\"resultContent\":{" +
                "\"partyName\":\"" + name + "\"," +
                "\"gender\":" + sex + "," +
                "\"nation\":\"" + nation + "\"," +
                "\"bornDay\":\"" + bornday + "\"," +
                "\"certAddress\":\"" + address + "\"," +
                "\"certNumber\":\"" + identityid + "\"," +
                "\"certOrg\":\"" + depart + "\"," +
                "\"effDate\":\"" + startdate + "\"," +
                "\"expDate\":\"" + enddate + "\"," +
                "\"identityPic\":\"" + identitypic + "\"," +
                "\"identityFinger1\":\"" + identityfinger1 + "\"," +
                "\"identityFinger2\":\"" + identityfinger2 + "\"" +
                "}}";
            // 0 gives the card data, -1 gives the not-connected reply with status 1, and any other
            // code (for example -2 or 1) gives the card-not-recognized reply.
            if (r == 0)
            {
                return ret0;
            }
            else if (r == -1)
            {
                return ret1;
            }
            else
                return ret2;
        }

        public string getStatus()
        {
            int ver;
            string ret0 = "{\"resultFlag\":0,\"errorMsg\":\"\",\"status\":0}";
            string ret1 = "{\"resultFlag\":-1,\"errorMsg\":\"设备未连接\",\"status\":1}";
            string ret2 = "{\"resultFlag\":0,\"errorMsg\":\"\",\"status\":1}";

            // The version number returned through ver is not used in any reply.
            int r = idreaderService.DoGetStatus(out ver);

            TestEvent.OnEvent("getStatus:" + r);

            // Only 0 maps to status 0; -1 is a failure with status 1, while any other code is
            // still resultFlag 0 but with status 1.
            if (r == 0)
            {
                return ret0;
            }
            else if (r == -1)
            {
                return ret1;
            }
            else
                return ret2;
        }

        public string getSAMID()
        {
            string samId = "";
            string ret0 = "{\"resultFlag\":0,\"errorMsg\":\"\",\"samid\":\"";
            string ret1 = "{\"resultFlag\":-1,\"errorMsg\":\"设备未连接\",\"status\":1}";

            int r = idreaderService.DoGetSamid(out samId);

            TestEvent.OnEvent("getsamid:" + r + "samid:" + samId);

            // Unlike getStatus, every nonzero code here, not just -1, produces the not-connected
            // reply.
            if (r == 0)
            {
                return ret0 + samId + "\"}";
            }
            else
                return ret1;
        }

        public string getVersion()
        {
            // Fixed reply that never touches the device, so it works even when no reader is
            // connected.
            string ret0 = "{\"resultFlag\":0,\"errorMsg\":\"\",\"venderId\":\"10002\", \"versionSerial\":\"1.4.1.0\"}";

            return ret0;
        }

        [MException]
        public void TestDoException(string res)
        {
            // Hands res straight to the service without building a reply.
            idreaderService.DoException(res);
        }
    }
}
