using System;
using System.Configuration;
using System.Net;
using System.Text;

namespace ReqRespTagDetails.SendingFunctions
{
    /// <summary>
    /// Sends the request XML to the partner's tag-details server.
    /// </summary>
    public class SendReqRespTagDetails
    {
        /// <summary>
        /// Posts the XML to the URL in the TagDetailsURL setting and returns the reply's body.
        /// </summary>
        public string SendRequest(string xmlRequest)
        {
            string url = Convert.ToString(ConfigurationManager.AppSettings["TagDetailsURL"]);
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                return client.UploadString(url, xmlRequest);
            }
        }
    }
}
