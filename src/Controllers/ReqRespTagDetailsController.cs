/*
 * Serves a tag-details lookup over Web API. RequestTagDetails reads a JSON body, fetches stored
 * header, transaction and vehicle fields from the database, builds and sends an XML request, and
 * receives an XML reply. The reply must pass ValidateValue, a scan for configured forbidden
 * substrings, and VerifyXmlFile, a check of its XML signature against a certificate's public key,
 * before it is deserialized, written to dated files by Writexmfile and saved through the database
 * helper. The result comes back as JSON holding a response code and reason, with vehicle details
 * added when the reply has them. GetTagDetails repeats the flow for a vehicle number passed as an
 * argument.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReqRespTagDetails.DBConnection;
using ReqRespTagDetails.Models;
using ReqRespTagDetails.Models.XmlReq;
using ReqRespTagDetails.Models.XmlResp;
using ReqRespTagDetails.SendingFunctions;
using ReqRespTagDetails.XmlFileProcess;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web.Http;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ReqRespTagDetails.Controllers
{
    /// <summary>
    /// Web API creates a new controller per request, so every field below, including the timer and
    /// obj1, exists once per request; only objFileLock is shared.
    /// </summary>
    public class ReqRespTagDetailsController : ApiController
    {
        /// <summary>
        /// Built per instance, so every request starts its own timer; it fires every 10 seconds
        /// until Web API disposes the controller at the end of the request.
        /// </summary>
        private System.Timers.Timer tmrConnection;

        /// <summary>
        /// Set only on the success path when the reply carries vehicle details; its serialized form
        /// becomes the response body in place of the DataSet fallback.
        /// </summary>
        JObject obj1 = null;

        /// <summary>
        /// Static, so the lock in Writexmfile is the same object for every controller instance and
        /// serializes the WriteLine calls of concurrent requests.
        /// </summary>
        private static object objFileLock = new object();

        /// <summary>
        /// Supplies Get_Xml_Data, which provides the request fields, SaveRequestRespose, which
        /// stores the parsed reply with its file paths, and ConvertDataSetTojSonString, which
        /// renders the fallback body.
        /// </summary>
        CommonDBConnection commonDB = new CommonDBConnection();
        LOGS.ClsMaintainLog objLogtrace = new LOGS.ClsMaintainLog();
        /// <summary>
        /// SendRequest takes the built request XML and returns the reply as a string, which every
        /// later check, parse and file write works on.
        /// </summary>
        SendReqRespTagDetails Objsend = new SendReqRespTagDetails();
        /// <summary>
        /// Root folder under which Writexmfile creates Year\Mon\Day subfolders, and from which both
        /// actions build the file paths they save.
        /// </summary>
        private readonly string FileSavePath = Convert.ToString(ConfigurationManager.AppSettings["FileDirectoryPath"]);
        /// <summary>
        /// File name only; VerifyXmlFile joins it to SSLCertificatePath with a backslash to load
        /// the certificate whose public key checks the reply signature.
        /// </summary>
        private readonly string Certificatename = Convert.ToString(ConfigurationManager.AppSettings["SSLCertificateName"]);
        /// <summary>
        /// Forbidden substrings separated by '|'; ValidateValue rejects the reply if any non-empty
        /// entry occurs in it.
        /// </summary>
        private readonly string Specialchar = Convert.ToString(ConfigurationManager.AppSettings["SpecialCharList"]);
        /// <summary>
        /// Upper-cased here so every later comparison with "TRUE" accepts the TestMode setting in
        /// any casing; it gates all application logging in this class.
        /// </summary>
        private readonly string LogTrace = Convert.ToString(ConfigurationManager.AppSettings["TestMode"]).ToUpper();
        private readonly string SSLCertificatePath = Convert.ToString(ConfigurationManager.AppSettings["SSLCertificatePath"]);
        public ReqRespTagDetailsController()
        {
            if (tmrConnection == null)
            {
                tmrConnection = new System.Timers.Timer();
                // 10000 ms, so Elapsed fires every 10 seconds once started.
                tmrConnection.Interval = 10000;
                tmrConnection.Elapsed += tmrConnection_Elapsed;
                tmrConnection.Enabled = true;
                tmrConnection.Start();
            }
        }
        /// <summary>
        /// Disposing the timer stops further Elapsed callbacks for this instance; the base call
        /// then runs the controller's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && tmrConnection != null)
            {
                tmrConnection.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Disables the timer while the handler runs, so a slow body cannot overlap the next tick,
        /// and the finally block re-enables it even if the body throws.
        /// </summary>
        private void tmrConnection_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            tmrConnection.Enabled = false;
            tmrConnection.Stop();
            try
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                tmrConnection.Enabled = true;
                tmrConnection.Start();
            }
        }

        /// <summary>
        /// The body is JSON deserialized into RequestEntity. The reply is always HTTP 200; without
        /// vehicle details, such as on any failure, the body is the DataSet with respCode and
        /// respReason.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage RequestTagDetails(HttpRequestMessage request)
        {
            HttpResponseMessage httpResponse = null;
            string RequestData = string.Empty;
            string requestXml = string.Empty;
            string ResponseData = string.Empty;
            string respCode = string.Empty;
            string respReason = string.Empty;
            string ReqVRN = string.Empty;
            string json = "";
            // Date parts for the file paths handed to SaveRequestRespose; Writexmfile reads the
            // clock again on its own, so a request that crosses midnight can save paths for one
            // day while the files land under the next. Month uses the current culture's
            // abbreviated month name, e.g. Mar.
            string Year = System.DateTime.Now.Year.ToString();
            string Month = System.DateTime.Now.ToString("MMM");
            string Date = System.DateTime.Now.Day.ToString();

            RequestEntity reqEnt = new RequestEntity();

            ReqTagDetails ReqObj = new ReqTagDetails();
            RespTagDetails res = new RespTagDetails();
            Head hd = new Head();
            ReqRespTagDetails.Models.XmlReq.Txn txn = new ReqRespTagDetails.Models.XmlReq.Txn();
            TxnVehicle txnV = new TxnVehicle();
            RespTagDetails respTag = new RespTagDetails();
            ReqRespDBModels check = new ReqRespDBModels();
            RespErrorModels respError = new RespErrorModels();
            DataTable dt = new DataTable();
            DataTable dtError = new DataTable();
            DataSet ds = new DataSet();
            DataTable dtReqResData = new DataTable();

            try
            {

                // Tests the controller's Request property while the body is read from the request
                // parameter; if Request is null the try does nothing and the finally block still
                // builds a reply, with an empty code and reason.
                if (Request != null)
                {
                    var content = request.Content;
                    // Reading .Result blocks this thread until the whole body has been read.
                    Task<string> result = content.ReadAsStringAsync();
                    RequestData = result.Result;


                    if (!string.IsNullOrEmpty(RequestData))
                    {
                        // Malformed JSON throws here and is answered through the catch block with
                        // code 500.
                        reqEnt = getValuesFromJson(RequestData);
                        string icd = "true";
                        if (icd.ToLower() == "true")
                        {
                            // Only table 0 is read; a DataSet with no tables makes the index throw
                            // into the catch block.
                            DataSet dsRequestDetails = commonDB.Get_Xml_Data(reqEnt);
                            // No matching row gives code 500 with the "Internal Server error"
                            // reason, and nothing is sent.
                            if (dsRequestDetails.Tables[0].Rows.Count != 0)
                            {
                                dtReqResData = dsRequestDetails.Tables[0];
                                if (dtReqResData != null && dtReqResData.Rows.Count > 0)
                                {
                                    // Only the first row is used; Convert.ToString turns a DBNull
                                    // column into an empty string, and a missing column throws
                                    // into the catch block. TXN_TS feeds both hd.ts and txn.ts,
                                    // and the MDGID column becomes msgId, which also names the
                                    // saved files.
                                    hd.ver = Convert.ToString(dtReqResData.Rows[0]["H_VER"]);
                                    hd.ts = Convert.ToString(dtReqResData.Rows[0]["TXN_TS"]);
                                    hd.orgId = Convert.ToString(dtReqResData.Rows[0]["ORG_ID"]);
                                    hd.msgId = Convert.ToString(dtReqResData.Rows[0]["MDGID"]);
                                    txn.id = Convert.ToString(dtReqResData.Rows[0]["TXN_ID"]);
                                    txn.note = Convert.ToString(dtReqResData.Rows[0]["NOTE"]);
                                    txn.refId = Convert.ToString(dtReqResData.Rows[0]["REFID"]);
                                    txn.refUrl = Convert.ToString(dtReqResData.Rows[0]["REFURL"]);
                                    txn.ts = Convert.ToString(dtReqResData.Rows[0]["TXN_TS"]);
                                    txn.type = Convert.ToString(dtReqResData.Rows[0]["TYPE"]);
                                    txn.orgTxnId = Convert.ToString(dtReqResData.Rows[0]["ORG_TXNID"]);
                                    txnV.TID = Convert.ToString(dtReqResData.Rows[0]["TID"]);
                                    txnV.vehicleRegNo = Convert.ToString(dtReqResData.Rows[0]["VEHICLEREGNO"]);
                                    txnV.tagId = Convert.ToString(dtReqResData.Rows[0]["TAGID"]);


                                }

                                ReqObj.Head = hd;
                                ReqObj.Txn = txn;
                                ReqObj.Txn.Vehicle = txnV;
                                CreateXML createxml = new CreateXML();
                                // The XML string built here is both what is sent and what
                                // Writexmfile later stores as the Request file.
                                requestXml = createxml.CreatedXML(ReqObj);

                                // The reply string from here feeds every following step: the
                                // DataSet read, both checks, deserialization and the Response
                                // file.
                                ResponseData = Objsend.SendRequest(requestXml);



                                // A null reply makes the StringReader constructor throw, and text
                                // that is not XML makes ReadXml throw; both end in the catch block
                                // with code 500.
                                StringReader theReader = new StringReader(ResponseData);
                                DataSet theDataSet = new DataSet();

                                theDataSet.ReadXml(theReader);

                                if (theDataSet != null)
                                {
                                    string Tagid_ = "";
                                    string TagStatus_ = "";

                                    string RegNumber_ = "";
                                    string Tid = "";

                                    string Code_ = "";
                                    string Reason = "";

                                    // Tables["Detail"] is null when the reply has no Detail
                                    // element, such as a reply without a vehicle.
                                    if (theDataSet.Tables["Detail"] != null && theDataSet.Tables["Detail"].Rows.Count > 0)
                                    {
                                        DataTable dtDetail = theDataSet.Tables["Detail"];

                                        if (dtDetail.Rows.Count > 0)
                                        {


                                            // Each Detail row is taken as a name in column 0 and a
                                            // value in column 1; names outside the switch are
                                            // ignored, and a name that repeats keeps its last
                                            // value.
                                            for (int x = 0; x < dtDetail.Rows.Count; x++)
                                            {
                                                string key = dtDetail.Rows[x][0].ToString();
                                                string value = dtDetail.Rows[x][1].ToString();

                                                switch (key)
                                                {
                                                    case "TAGID":
                                                        Tagid_ = value;
                                                        break;


                                                    case "REGNUMBER":
                                                        RegNumber_ = value;
                                                        break;

                                                    case "TID":
                                                        Tid = value;
                                                        break;

                                                    case "TAGSTATUS":
                                                        TagStatus_ = value;
                                                        break;

                                                    case "EXCCODE":
                                                        Reason = value;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(ResponseData))
                                {
                                    // Both checks catch their own exceptions and return false, so
                                    // a bad reply gives one of the two 400 reasons below rather
                                    // than reaching the catch block.
                                    bool validateSpecialchar = ValidateValue(ResponseData);
                                    bool istamper = VerifyXmlFile(ResponseData, Certificatename);

                                    // Only a reply that passes both checks is deserialized,
                                    // written to files and saved; when both fail, the
                                    // special-character reason is the one reported because it is
                                    // tested first.
                                    if (validateSpecialchar && istamper)
                                    {

                                        bool isValid;
                                        string message;
                                        isValid = ValidateXML(ResponseData, out message);
                                        bool isSchemaValid = true;

                                        // Deserialize throws InvalidOperationException when the
                                        // reply does not match RespTagDetails; no files are
                                        // written yet, and the catch block reports code 500.
                                        using (StringReader reader = new StringReader(ResponseData))
                                        {
                                            // Create an instance of the XmlSerializer specifying the type.
                                            XmlSerializer serializer = new XmlSerializer(typeof(RespTagDetails));

                                            // Use the Deserialize method to restore the object's state.
                                            respTag = (RespTagDetails)serializer.Deserialize(reader);
                                        }

                                        // Example: root D:\logs, 5 March 2024 and msgId M1 give
                                        // D:\logs\2024\Mar\5\M1Request.xml; Writexmfile writes the
                                        // request and the reply to these two paths.
                                        string requestFile = FileSavePath + "\\" + Year + "\\" + Month + "\\" + Date + "\\" + hd.msgId + "Request.xml";
                                        string responseFile = FileSavePath + "\\" + Year + "\\" + Month + "\\" + Date + "\\" + hd.msgId + "Response.xml";
                                        // Writexmfile appends when the day's file for this msgId
                                        // already exists, and errors raised inside its try block
                                        // are logged, not thrown, so a failure while opening the
                                        // file does not stop the save below.
                                        Writexmfile(FileSavePath, hd.msgId + "Request", requestXml);
                                        Writexmfile(FileSavePath, hd.msgId + "Response", ResponseData);


                                        // Called after the files are written; the paths passed are
                                        // the ones built above, not ones returned by Writexmfile.
                                        int result_ = commonDB.SaveRequestRespose(respTag, requestFile, responseFile);


                                        // A reply without Txn or Resp throws here, after the files
                                        // are written and SaveRequestRespose has run, and the
                                        // catch block replaces the result with code 500.
                                        respCode = respTag.Txn.Resp.RespCode;
                                        respReason = respTag.Txn.Resp.Result;

                                        // Without vehicle details json stays empty, and the
                                        // finally block sends the DataSet form carrying the same
                                        // code and reason.
                                        if (respTag.Txn.Resp.Vehicle != null)
                                        {
                                            if (respTag.Txn.Resp.Vehicle != null)
                                            {
                                                if (respTag.Txn.Resp.Vehicle.VehicleDetails != null)
                                                {
                                                    JObject obj = new JObject
                                                    {
                                                        new JProperty("ResponseCode",respCode),
                                                        new JProperty("Result",respReason),
                                                    };
                                                    JArray ar = new JArray();
                                                    ar.Add(obj);
                                                    // Example: code A1 with result OK gives
                                                    // {"Table1":[{"ResponseCode":"A1","Result":"OK"}],"Table2":...},
                                                    // where Table2 is the VehicleDetails object
                                                    // converted by Json.NET.
                                                    obj1 = new JObject
                                                    {
                                                        new JProperty("Table1",ar),
                                                        new JProperty("Table2",JToken.FromObject(respTag.Txn.Resp.Vehicle.VehicleDetails))
                                                    };

                                                    // Table2 is added as JSON, not as a string, so its
                                                    // values keep their escapes.
                                                    json = JsonConvert.SerializeObject(obj1);


                                                }
                                            }
                                        }
                                        httpResponse = request.CreateResponse(HttpStatusCode.OK, "Success");
                                    }
                                    else if (!validateSpecialchar)
                                    {
                                        // The code is stored as text, 400 here; the HTTP status of
                                        // the reply is set separately in the finally block.
                                        respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                                        respReason = "special characters found in respose body.";
                                    }
                                    else
                                    {
                                        respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                                        respReason = "Signature verification failed for response body.";
                                    }
                                }
                                else
                                {
                                    respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                                    respReason = "Response XML is null.";
                                }
                            }
                            else
                            {
                                // Here 500 means the lookup returned no rows, not that an
                                // exception occurred.
                                respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.InternalServerError));
                                respReason = "Internal Server error";
                            }
                        }
                        else
                        {
                            respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.NotFound));
                            respReason = "ICD2.5 is not working.";
                        }
                    }
                    else
                    {
                        // Reached for a null or zero-length body, the only cases IsNullOrEmpty
                        // tests.
                        respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                        respReason = "Request is empty";
                    }
                }

            }
            catch (Exception exp)
            {
                // Reached for any exception in the try, such as bad JSON, a missing column, a
                // failed parse or a failed deserialization; the message is logged only when
                // TestMode is TRUE, and the exception is not rethrown.
                respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.InternalServerError));
                respReason = "Internal Server Error";
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "ReRespTagDetail", "RequestTagDetail", "Entered into catch block: " + Convert.ToString(exp.Message));
                }
            }
            finally
            {
                // Builds a DataSet with the code and reason, the body when json is still empty.
                dt.Columns.Add("ResponseCode");
                dt.Columns.Add("Result");
                // The single row carries whichever code and reason the branches above set, or
                // empty strings if none ran.
                DataRow dr = dt.NewRow();
                dr["ResponseCode"] = respCode;
                dr["Result"] = respReason;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);
                if (dtError != null && dtError.Rows.Count > 0)
                    ds.Tables.Add(dtError);
                // Always HTTP 200; after an error, the code and reason in the body tell of it.
                if (json == "")
                    json = commonDB.ConvertDataSetTojSonString(ds);
                httpResponse = request.CreateResponse(HttpStatusCode.OK, "Success");
                // Replaces the "Success" content object so the body is the JSON text itself,
                // encoded as UTF-8 with the application/json media type.
                httpResponse.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            }
            return httpResponse;
        }


        /// <summary>
        /// Runs the same lookup, send, check, deserialize and save steps as RequestTagDetails,
        /// taking the vehicle number as an argument instead of a JSON body. Unlike
        /// RequestTagDetails, it calls Writexmfile nowhere and has no DataSet-to-JSON step in its
        /// finally block.
        /// </summary>
        public void GetTagDetails(string VRN)
        {
            HttpResponseMessage httpResponse = null;
            string RequestData = string.Empty;
            string requestXml = string.Empty;
            string ResponseData = string.Empty;
            string respCode = string.Empty;
            string respReason = string.Empty;
            string ReqVRN = string.Empty;
            string json = "";
            string Year = System.DateTime.Now.Year.ToString();
            string Month = System.DateTime.Now.ToString("MMM");
            string Date = System.DateTime.Now.Day.ToString();

            RequestEntity reqEnt = new RequestEntity();

            ReqTagDetails ReqObj = new ReqTagDetails();
            RespTagDetails res = new RespTagDetails();
            Head hd = new Head();
            ReqRespTagDetails.Models.XmlReq.Txn txn = new ReqRespTagDetails.Models.XmlReq.Txn();
            TxnVehicle txnV = new TxnVehicle();
            RespTagDetails respTag = new RespTagDetails();
            ReqRespDBModels check = new ReqRespDBModels();
            RespErrorModels respError = new RespErrorModels();
            DataTable dt = new DataTable();
            DataTable dtError = new DataTable();
            DataSet ds = new DataSet();
            DataTable dtReqResData = new DataTable();

            try
            {

                if (Request != null)
                {
                    // A null or empty VRN gives code 400 "Request is empty" and no lookup.
                    if (!string.IsNullOrEmpty(VRN))
                    {
                        string icd = "";
                        // Only VehRegNo is set on the request entity here.
                        reqEnt.VehRegNo = VRN;
                        if (icd.ToLower() == "true")
                        {
                            DataSet dsRequestDetails = commonDB.Get_Xml_Data(reqEnt);
                            // As in RequestTagDetails, only table 0 is read, no rows gives code
                            // 500, and a missing table throws into the catch block.
                            if (dsRequestDetails.Tables[0].Rows.Count != 0)
                            {
                                dtReqResData = dsRequestDetails.Tables[0];
                                if (dtReqResData != null && dtReqResData.Rows.Count > 0)
                                {
                                    hd.ver = Convert.ToString(dtReqResData.Rows[0]["H_VER"]);
                                    hd.ts = Convert.ToString(dtReqResData.Rows[0]["TXN_TS"]);
                                    hd.orgId = Convert.ToString(dtReqResData.Rows[0]["ORG_ID"]);
                                    hd.msgId = Convert.ToString(dtReqResData.Rows[0]["MDGID"]);
                                    txn.id = Convert.ToString(dtReqResData.Rows[0]["TXN_ID"]);
                                    txn.note = Convert.ToString(dtReqResData.Rows[0]["NOTE"]);
                                    txn.refId = Convert.ToString(dtReqResData.Rows[0]["REFID"]);
                                    txn.refUrl = Convert.ToString(dtReqResData.Rows[0]["REFURL"]);
                                    txn.ts = Convert.ToString(dtReqResData.Rows[0]["TXN_TS"]);
                                    txn.type = Convert.ToString(dtReqResData.Rows[0]["TYPE"]);
                                    txn.orgTxnId = Convert.ToString(dtReqResData.Rows[0]["ORG_TXNID"]);
                                    txnV.TID = Convert.ToString(dtReqResData.Rows[0]["TID"]);
                                    txnV.vehicleRegNo = Convert.ToString(dtReqResData.Rows[0]["VEHICLEREGNO"]);
                                    txnV.tagId = Convert.ToString(dtReqResData.Rows[0]["TAGID"]);


                                }

                                ReqObj.Head = hd;
                                ReqObj.Txn = txn;
                                ReqObj.Txn.Vehicle = txnV;
                                CreateXML createxml = new CreateXML();
                                requestXml = createxml.CreatedXML(ReqObj);

                                ResponseData = Objsend.SendRequest(requestXml);



                                // As above, a null reply throws at the StringReader and non-XML
                                // text throws at ReadXml, both ending as code 500.
                                StringReader theReader = new StringReader(ResponseData);
                                DataSet theDataSet = new DataSet();

                                theDataSet.ReadXml(theReader);

                                if (theDataSet != null)
                                {
                                    string Tagid_ = "";
                                    string TagStatus_ = "";

                                    string RegNumber_ = "";
                                    string Tid = "";

                                    string Code_ = "";
                                    string Reason = "";

                                    if (theDataSet.Tables["Detail"] != null && theDataSet.Tables["Detail"].Rows.Count > 0)
                                    {
                                        DataTable dtDetail = theDataSet.Tables["Detail"];

                                        if (dtDetail.Rows.Count > 0)
                                        {


                                            for (int x = 0; x < dtDetail.Rows.Count; x++)
                                            {
                                                string key = dtDetail.Rows[x][0].ToString();
                                                string value = dtDetail.Rows[x][1].ToString();

                                                switch (key)
                                                {
                                                    case "TAGID":
                                                        Tagid_ = value;
                                                        break;


                                                    case "REGNUMBER":
                                                        RegNumber_ = value;
                                                        break;

                                                    case "TID":
                                                        Tid = value;
                                                        break;

                                                    case "TAGSTATUS":
                                                        TagStatus_ = value;
                                                        break;

                                                    case "EXCCODE":
                                                        Reason = value;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(ResponseData))
                                {
                                    bool validateSpecialchar = ValidateValue(ResponseData);
                                    bool istamper = VerifyXmlFile(ResponseData, Certificatename);

                                    // Both checks must pass before the reply is deserialized and
                                    // saved; the special-character reason is reported first when
                                    // both fail.
                                    if (validateSpecialchar && istamper)
                                    {

                                        bool isValid;
                                        string message;
                                        isValid = ValidateXML(ResponseData, out message);
                                        bool isSchemaValid = true;

                                        using (StringReader reader = new StringReader(ResponseData))
                                        {
                                            // Create an instance of the XmlSerializer specifying the type.
                                            XmlSerializer serializer = new XmlSerializer(typeof(RespTagDetails));

                                            // Use the Deserialize method to restore the object's state.
                                            respTag = (RespTagDetails)serializer.Deserialize(reader);
                                        }

                                        // Built with the same Year\Mon\Day layout Writexmfile
                                        // uses; this method writes no file to either path.
                                        string requestFile = FileSavePath + "\\" + Year + "\\" + Month + "\\" + Date + "\\" + hd.msgId + "Request.xml";
                                        string responseFile = FileSavePath + "\\" + Year + "\\" + Month + "\\" + Date + "\\" + hd.msgId + "Response.xml";


                                        int result_ = commonDB.SaveRequestRespose(respTag, requestFile, responseFile);


                                        respCode = respTag.Txn.Resp.RespCode;
                                        respReason = respTag.Txn.Resp.Result;

                                        if (respTag.Txn.Resp.Vehicle != null)
                                        {
                                            if (respTag.Txn.Resp.Vehicle != null)
                                            {
                                                if (respTag.Txn.Resp.Vehicle.VehicleDetails != null)
                                                {
                                                    JObject obj = new JObject
                                                    {
                                                        new JProperty("ResponseCode",respCode),
                                                        new JProperty("Result",respReason),
                                                    };
                                                    JArray ar = new JArray();
                                                    ar.Add(obj);
                                                    obj1 = new JObject
                                                    {
                                                        new JProperty("Table1",ar),
                                                        new JProperty("Table2",JToken.FromObject(respTag.Txn.Resp.Vehicle.VehicleDetails))
                                                    };

                                                    json = JsonConvert.SerializeObject(obj1);


                                                }
                                            }
                                        }
                                        // Uses the controller's Request property, the same one
                                        // tested for null at the top, since this method has no
                                        // request parameter.
                                        httpResponse = Request.CreateResponse(HttpStatusCode.OK, "Success");
                                    }
                                    else if (!validateSpecialchar)
                                    {
                                        respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                                        respReason = "special characters found in respose body.";
                                    }
                                    else
                                    {
                                        respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                                        respReason = "Signature verification failed for response body.";
                                    }
                                }
                                else
                                {
                                    respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                                    respReason = "Response XML is null.";
                                }
                            }
                            else
                            {
                                respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.InternalServerError));
                                respReason = "Internal Server error";
                            }
                        }
                        else
                        {
                            respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.NotFound));
                            respReason = "ICD2.5 is not working.";
                        }
                    }
                    else
                    {
                        respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.BadRequest));
                        respReason = "Request is empty";
                    }
                }

            }
            catch (Exception exp)
            {
                // Same handling as in RequestTagDetails, including the same log labels, so log
                // entries from the two methods read alike.
                respCode = Convert.ToString(Convert.ToInt32(HttpStatusCode.InternalServerError));
                respReason = "Internal Server Error";
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "ReRespTagDetail", "RequestTagDetail", "Entered into catch block: " + Convert.ToString(exp.Message));
                }
            }
            finally
            {
                dt.Columns.Add("ResponseCode");
                dt.Columns.Add("Result");
                DataRow dr = dt.NewRow();
                dr["ResponseCode"] = respCode;
                dr["Result"] = respReason;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);
                if (dtError != null && dtError.Rows.Count > 0)
                    ds.Tables.Add(dtError);
                // json holds the vehicle-details JSON only on that path; otherwise it is still
                // empty, since this finally block has no DataSet-to-JSON step.
                httpResponse = Request.CreateResponse(HttpStatusCode.OK, "Success");
                httpResponse.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            }
        }
        /// <summary>
        /// Json.NET maps JSON properties onto RequestEntity by name; properties absent from the
        /// JSON keep whatever RequestEntity sets itself, the literal null yields a null result, and
        /// malformed JSON throws.
        /// </summary>
        public RequestEntity getValuesFromJson(string jsonRequest)
        {
            return JsonConvert.DeserializeObject<RequestEntity>(jsonRequest);
        }
        /// <summary>
        /// Returns true only if no non-empty entry of Specialchar occurs in the reply text, using a
        /// case-sensitive match. Example: with the list "--|;", a reply containing A;B returns
        /// false. Any exception, such as unparsable XML, returns false.
        /// </summary>
        public bool ValidateValue(string xmlResponse)
        {
            try
            {

                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(xmlResponse);
                XmlNode node = xDoc.DocumentElement;
                // The "signature" test is case-insensitive and covers the whole text; the root's
                // last child is then removed whatever element it is, so a signature block that
                // sits last is not scanned.
                if (xmlResponse.ToLower().Contains("signature"))
                {
                    node.RemoveChild(node.LastChild);
                }

                // OuterXml re-serializes the parsed document, so the scan covers tag and attribute
                // names as well as values, and character references are seen as the characters
                // they stand for.
                string xmlData = xDoc.OuterXml;
                string[] splVal = Specialchar.Split('|');
                foreach (string str in splVal)
                {
                    // Empty entries from doubled or trailing '|' are skipped, because every string
                    // contains the empty string and would fail the check.
                    if (str != "")
                    {
                        if (xmlData.Contains(str))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "ValidateValue", Convert.ToString(exp));
                }
                return false;
            }
        }

        /// <summary>
        /// Validates the reply against XSD\XMLSchema0.xsd in the application base directory,
        /// registered for the target namespace given below. The callback runs for each validation
        /// event and overwrites sError each time, so errorMessage holds only the last message; a
        /// load or parse exception instead returns false with the exception text.
        /// </summary>
        private bool ValidateXML(string xmlinput, out string errorMessage)
        {
            bool schemaValidation = true;
            string sError = "";
            try
            {
                XmlSchemaSet schemas = new XmlSchemaSet();
                string SchemaPath_ = AppDomain.CurrentDomain.BaseDirectory + "XSD\\XMLSchema0.xsd";
                // The schema file is read on every call, so a missing or invalid .xsd shows up as
                // an exception in the catch below rather than at startup.
                schemas.Add("http://npci.org/etc/schema/", SchemaPath_);
                XDocument doc = XDocument.Parse(xmlinput);
                doc.Validate(schemas, (s, e) =>
                {
                    sError = e.Message;
                    schemaValidation = false;
                });
                errorMessage = sError;
            }
            catch (Exception exp)
            {
                schemaValidation = false;
                errorMessage = "XML Schema Validation : " + Convert.ToString(exp.Message);
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "ValidateXML", errorMessage);
                }
            }
            return schemaValidation;
        }

        /// <summary>
        /// Loads the certificate file, takes its public key and checks the reply's signature with
        /// VerifyXml. Any exception, including an unreadable certificate, a parse error or
        /// VerifyXml's own signature-count errors, is logged when TestMode is TRUE and returns
        /// false.
        /// </summary>
        public bool VerifyXmlFile(string InputXML, string CertificateName)
        {

            try
            {

                string hash256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                // Maps the XML Signature RSA-SHA256 method identifier to a signature description
                // type so SignedXml can handle SignatureMethod values that use it; the
                // registration repeats on every call.
                CryptoConfig.AddAlgorithm(typeof(ReqRespTagDetailsAPI.XmlFileProcess.RSAPKCS1SHA256SignatureDescription),
                                          hash256);
                X509Certificate2 cert = new X509Certificate2(SSLCertificatePath + "\\" + CertificateName);

                // A cast, so a certificate whose key is not an RSACryptoServiceProvider throws
                // InvalidCastException here and the method returns false.
                RSACryptoServiceProvider val = (RSACryptoServiceProvider)cert.PublicKey.Key;

                // Whitespace must be kept because the digests cover the exact signed content;
                // dropping it would change the canonical form and fail the check.
                XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
                doc.LoadXml(InputXML);
                return VerifyXml(doc, val);
            }
            catch (Exception exp)
            {
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "VerifyXmlFile", Convert.ToString(exp));
                }
                return false;
            }
        }

        /// <summary>
        /// Requires exactly one element named Signature; none or more than one throws
        /// CryptographicException, which VerifyXmlFile turns into false. The lookup matches the
        /// qualified name, so a prefixed element such as ds:Signature is not found. CheckSignature
        /// then verifies the signature value with the given key and each reference digest.
        /// </summary>
        private bool VerifyXml(XmlDocument Doc, RSA key)
        {
            // Check arguments.
            if (Doc == null)
                throw new ArgumentException("Doc");
            // Null arguments throw ArgumentException rather than returning false; VerifyXmlFile's
            // catch converts them like any other failure.
            if (key == null)
                throw new ArgumentException("Key");
            SignedXml signedXml = new SignedXml(Doc);
            XmlNodeList nodeList = Doc.GetElementsByTagName("Signature");
            if (nodeList.Count <= 0)
            {

                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }

            if (nodeList.Count >= 2)
            {

                throw new CryptographicException("Verification failed: More that one signature was found for the document.");

            }
            // LoadXml reads SignedInfo, the references and the key info from that element before
            // the check runs.
            signedXml.LoadXml((XmlElement)nodeList[0]);
            // Check the signature and return the result.
            return signedXml.CheckSignature(key);

        }
        /// <summary>
        /// Writes FileData as one line to ApplicationName\Year\Mon\Day\FileName.xml, creating
        /// missing folders; ApplicationName serves as the root folder, and callers pass
        /// FileSavePath. An existing file is appended to, so two messages with the same msgId on
        /// one day share a file. Errors inside the try block are logged when TestMode is TRUE and
        /// not passed to the caller.
        /// </summary>
        public void Writexmfile(string ApplicationName, string FileName, string FileData)
        {
            FileStream objNewFileStream = null;
            StreamWriter objStreamWriter = null;
            try
            {
                string Year = System.DateTime.Now.Year.ToString();
                string Month = System.DateTime.Now.ToString("MMM");
                string Date = System.DateTime.Now.Day.ToString();
                string directory = ApplicationName + "\\" + Year + "\\" + Month + "\\" + Date;
                string fileName = directory + "\\" + FileName + ".xml";
                if (!Directory.Exists(directory))
                {
                    // CreateDirectory also creates every missing parent, so the year and month
                    // folders need no separate step.
                    Directory.CreateDirectory(directory);
                }
                // FileShare.ReadWrite in both branches lets other handles read and write the file
                // while this one is open.
                if (!File.Exists(fileName))
                    objNewFileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                else
                {
                    objNewFileStream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                objStreamWriter = new StreamWriter(objNewFileStream);
                // The lock covers only WriteLine; text still in the writer's buffer reaches the
                // file when Close runs in finally, outside the lock.
                lock (objFileLock)
                {
                    objStreamWriter.WriteLine(FileData);
                }

            }
            catch (Exception exp)
            {
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "Writexmfile", Convert.ToString(exp));
                }
            }
            finally
            {
                // Closing the writer also closes the stream under it, so the second Close finds it
                // already closed.
                if (objStreamWriter != null)
                    objStreamWriter.Close();
                if (objNewFileStream != null)
                    objNewFileStream.Close();
            }
        }




        // GET api/<controller>
        public IEnumerable<string> Get()
        {
            // Fixed placeholder values; no lookup takes place.
            return new string[] { "value1", "value2" };
        }

        // GET api/<controller>/5
        public string Get(int id)
        {
            // The id is ignored; the same string comes back for every value.
            return "value";
        }

        // PUT api/<controller>/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/<controller>/5
        public void Delete(int id)
        {
        }
    }
}
