using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// The jobs over HTTP, against the program that run.sh started.
    /// </summary>
    public class WebJobsTests
    {
        private static readonly HttpClient client = new HttpClient { BaseAddress = new Uri(TestSupport.BaseUrl), Timeout = TimeSpan.FromMinutes(2) };

        private static HttpResponseMessage Send(HttpMethod method, string url, string json = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, url);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            // Blocks on Result so that each test stays synchronous; a null json sends no body at
            // all.
            return client.SendAsync(request).Result;
        }

        private static long StoredExchanges()
        {
            // Counts every stored exchange, not only this test's, so the before-and-after
            // comparison assumes that nothing else stores one in the meantime.
            return Convert.ToInt64(TestSupport.Sql("SELECT COUNT(*) FROM tagdetails.TAG_DETAILS_RESP"));
        }

        [Fact]
        public void HomePage_ShowsItsTitle()
        {
            Assert.Contains("<title>Home Page</title>", client.GetStringAsync("").Result);
        }

        [Fact]
        public void TemplateActions_AnswerAsTheirControllersSay()
        {
            foreach (string controller in new[] { "api/values", "api/ReqRespTagDetails" })
            {
                // Both the values controller and the tag-details controller still give the
                // template's fixed answers for GET, PUT and DELETE.
                Assert.Equal("[\"value1\",\"value2\"]", client.GetStringAsync(controller).Result);
                Assert.Equal("\"value\"", client.GetStringAsync(controller + "/5").Result);
                Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Put, controller + "/5", "\"a\"").StatusCode);
                Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Delete, controller + "/5").StatusCode);
            }
            // Only the values controller is checked for POST here, because a POST to the
            // tag-details controller runs the real lookup.
            Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Post, "api/values", "\"a\"").StatusCode);
        }

        [Fact]
        public void TagDetails_AnswersThePartnersDetailsAndStoresTheExchange()
        {
            List<KeyValuePair<string, string>> vehicle = TestSupport.Vehicle(1);
            Func<string, string> value = name => vehicle.First(pair => pair.Key == name).Value;
            string msgId = TestSupport.InsertRequestRow(value("TAGID"), value("REGNUMBER"), value("TID"));

            HttpResponseMessage response = Send(HttpMethod.Post, "api/ReqRespTagDetails",
                "{\"TagId\":\"" + value("TAGID") + "\",\"TID\":\"" + value("TID") + "\",\"VehRegNo\":\"" + value("REGNUMBER") + "\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            JObject body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("000", (string)body["Table1"][0]["ResponseCode"]);
            Assert.Equal("SUCCESS", (string)body["Table1"][0]["Result"]);
            // The details must come back in the data file's column order, each header name paired
            // with that row's value, one Detail per column.
            Assert.Equal(vehicle, body["Table2"][0]["Detail"].Select(d => new KeyValuePair<string, string>((string)d["Name"], (string)d["Value"])));

            // Exactly one stored exchange carries the seeded message id, which shows that the
            // service took the header from the row InsertRequestRow wrote.
            Assert.Equal(1L, Convert.ToInt64(TestSupport.Sql("SELECT COUNT(*) FROM tagdetails.TAG_DETAILS_RESP WHERE MSG_ID = @p0 AND TAGID = @p1", msgId, value("TAGID"))));
            string requestFile = (string)TestSupport.Sql("SELECT REQ_XML_PATH FROM tagdetails.TAG_DETAILS_RESP WHERE MSG_ID = @p0", msgId);
            string responseFile = (string)TestSupport.Sql("SELECT RESP_XML_PATH FROM tagdetails.TAG_DETAILS_RESP WHERE MSG_ID = @p0", msgId);
            Assert.EndsWith(msgId + "Request.xml", requestFile);
            Assert.EndsWith(msgId + "Response.xml", responseFile);
            // Stored paths may contain backslashes, so they are turned into slashes before the
            // file is opened on this system.
            Assert.Contains("msgId=\"" + msgId + "\"", File.ReadAllText(requestFile.Replace('\\', '/')));
            Assert.Contains("RespTagDetails", File.ReadAllText(responseFile.Replace('\\', '/')));
        }

        [Fact]
        public void TagDetails_EmptyBodyOrUnknownTag_AnswersTheCodeAndReasonAndStoresNothing()
        {
            long before = StoredExchanges();
            // Each case holds the body, the expected code and the reason: an empty body gives 400,
            // and an unknown tag with no request row gives 500.
            foreach (string[] call in new[] { new[] { "", "400", "Request is empty" },
                new[] { "{\"TagId\":\"UNKNOWN-TAG\",\"TID\":\"UNKNOWN-TID\",\"VehRegNo\":\"UNKNOWN-REG\"}", "500", "Internal Server error" } })
            {
                HttpResponseMessage response = Send(HttpMethod.Post, "api/ReqRespTagDetails", call[0]);
                // These errors come back as HTTP 200, with the code carried inside the JSON.
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                JObject body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                Assert.Equal(call[1], (string)body["Table1"][0]["ResponseCode"]);
                Assert.Equal(call[2], (string)body["Table1"][0]["Result"]);
            }
            Assert.Equal(before, StoredExchanges());
        }

        [Fact]
        public void TagDetails_VehicleThePartnerDoesNotKnow_AnswersItsCodeAndStoresTheExchange()
        {
            string msgId = TestSupport.InsertRequestRow("TESTTAG-NONE", "TESTREG-NONE", "TESTTID-NONE");

            HttpResponseMessage response = Send(HttpMethod.Post, "api/ReqRespTagDetails",
                "{\"TagId\":\"TESTTAG-NONE\",\"TID\":\"TESTTID-NONE\",\"VehRegNo\":\"TESTREG-NONE\"}");

            JObject body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("101", (string)body["Table1"][0]["ResponseCode"]);
            Assert.Equal("FAILURE", (string)body["Table1"][0]["Result"]);
            Assert.Equal("101", (string)TestSupport.Sql("SELECT RESP_CODE FROM tagdetails.TAG_DETAILS_RESP WHERE MSG_ID = @p0", msgId));
        }

        [Fact]
        public void TagDetailsByRegistrationNumber_SendsNothingAndAnswersNoContent()
        {
            // A lookup by registration number in the query string is expected to answer 204 No
            // Content.
            Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Get, "api/ReqRespTagDetails?VRN=X").StatusCode);
        }
    }
}
