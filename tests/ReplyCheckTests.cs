using ReqRespTagDetails.Controllers;
using ReqRespTagDetails.Models.XmlReq;
using ReqRespTagDetails.SendingFunctions;
using ReqRespTagDetails.XmlFileProcess;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// The controller's checks of a reply, on replies that the partner's stand-in signed, and its timer.
    /// </summary>
    public class ReplyCheckTests
    {
        private readonly ReqRespTagDetailsController controller = new ReqRespTagDetailsController();

        private static string SignedReply()
        {
            List<KeyValuePair<string, string>> vehicle = TestSupport.Vehicle(2);
            ReqTagDetails request = new ReqTagDetails
            {
                Head = new Head { ver = "1.0", ts = "2026-12-13T10:00:00", orgId = "ORG1", msgId = "MSGCHECK" },
                Txn = new ReqRespTagDetails.Models.XmlReq.Txn
                {
                    id = "TXNCHECK",
                    ts = "2026-12-13T10:00:00",
                    type = "FetchTagDetails",
                    orgTxnId = "ORGCHECK",
                    Vehicle = new TxnVehicle { TID = "", tagId = "", vehicleRegNo = vehicle.First(pair => pair.Key == "REGNUMBER").Value }
                }
            };
            return new SendReqRespTagDetails().SendRequest(new CreateXML().CreatedXML(request));
        }

        [Fact]
        public void Dispose_StopsTheControllersTimer()
        {
            ReqRespTagDetailsController disposed = new ReqRespTagDetailsController();
            // The timer is private, so it is read by reflection; this field name must match the
            // controller's.
            System.Timers.Timer timer = (System.Timers.Timer)typeof(ReqRespTagDetailsController)
                .GetField("tmrConnection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(disposed);

            disposed.Dispose();

            Assert.False(timer.Enabled);
        }

        [Fact]
        public void ValidateValue_FailsABannedStringOutsideTheSignatureOnly()
        {
            string reply = SignedReply();

            // "==" is banned, and the signature value, 256 bytes in base64, always ends with it.
            Assert.Contains("==</SignatureValue>", reply);
            Assert.True(controller.ValidateValue(reply));
            // Putting the banned string into an attribute outside the signature must make the
            // check fail, which shows that only the signature block is exempt.
            Assert.False(controller.ValidateValue(reply.Replace("result=\"SUCCESS\"", "result=\"SUCCESS==\"")));
        }

        [Fact]
        public void VerifyXmlFile_PassesTheSignedReplyAndFailsAChangedOne()
        {
            string reply = SignedReply();
            string certificate = ConfigurationManager.AppSettings["SSLCertificateName"];
            // The certificate setting is a relative path, so VerifyXmlFile depends on the current
            // directory still being the web root; this assert catches another test changing it.
            Assert.Equal(TestSupport.WebRoot, System.Environment.CurrentDirectory);

            Assert.True(controller.VerifyXmlFile(reply, certificate));
            // Changing one attribute after signing breaks the enveloped digest over the document,
            // so verification must fail.
            Assert.False(controller.VerifyXmlFile(reply.Replace("result=\"SUCCESS\"", "result=\"FAILURE\""), certificate));
        }
    }
}
