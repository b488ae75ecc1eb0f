/*
 * Reads and writes Oracle data for tag detail requests through stored procedures and through text
 * queries kept in Query.xml. GetConnectionString decrypts the connection string once and caches it
 * in a static field that every instance shares. Get_Xml_Data, SaveRequestRespose and
 * ExecuteConfigValue each open their own connection from that string and close it in a finally
 * block. ExecuteConfigValue depends on GetQuery to fetch its SQL text by ID. Most methods catch
 * failures, write them to the application log and return an empty, zero or false result instead of
 * throwing.
 */
using CryptoXML;
using LOGS;
using Newtonsoft.Json;
using ReqRespTagDetails.Models;
using ReqRespTagDetails.Models.XmlResp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ReqRespTagDetails.DBConnection
{
    public class CommonDBConnection
    {
        /// <summary>
        /// Holds the text of XML comment nodes met while GetQuery scans Query.xml, keyed by the SQL
        /// ID read just before each comment.
        /// </summary>
        private StringDictionary Queries;
        /// <summary>
        /// Shared cache for the built connection string. It is static, so one successful decrypt
        /// serves every instance, and it stays null or empty until a decrypt succeeds.
        /// </summary>
        public static string connectionString = null;
        /// <summary>
        /// Logger for the instance methods; the static methods cannot reach this field and create
        /// their own.
        /// </summary>
        ClsMaintainLog objLogtrace = new LOGS.ClsMaintainLog();

        /// <summary>
        //To get Connection String
        /// </summary>
        /// <returns>connectionString</returns>
        private static string GetConnectionString()
        {
            // An empty value does not count as cached, so after a failed decrypt every later call
            // tries again until the file yields a string.
            if(string.IsNullOrEmpty(connectionString))
            {
                connectionString = DecryptConnectionPassword();                
            }
            return connectionString;
        }

        /// <summary>
        //To Decrypt Connection Password
        /// </summary>
        /// <returns>connection</returns>
        public static string DecryptConnectionPassword()
        {
            // Starts empty, so any path that does not reach the build step returns "".
            string connection = string.Empty;
            try
            {
                XMLEncryptor objXMLEncryptor = new XMLEncryptor("KEY_PLACEHOLDER", "PASSWORD_PLACEHOLDER");
                // Reads the encrypted file in the Connection folder under the application base
                // directory into a DataSet.
                DataSet ds = objXMLEncryptor.ReadEncryptedXML(AppDomain.CurrentDomain.BaseDirectory + "\\Connection\\EncryptedConnection.enc");
                if (ds != null)
                {
                    // If the DataSet has no tables, Tables[0] throws and the catch below returns
                    // "".
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The first row's first three columns are taken positionally as data
                        // source, user id and password, in that order.
                        string Source = ds.Tables[0].Rows[0][0].ToString();
                        string Userid = ds.Tables[0].Rows[0][1].ToString();
                        string Password = ds.Tables[0].Rows[0][2].ToString();

                        // Example: SRC, USR and PWD give "Data Source=SRC; User Id=USR;
                        // Password=PWD;".
                        connection = "Data Source=" + Source + "; User Id=" + Userid + "; Password=" + Password + ";";

                    }
                }
                // The string stays empty only when no DataSet or no row came back, because even
                // three empty columns still build a non-empty string.
                if (connection == string.Empty)
                {
                    ClsMaintainLog objLogtrace = new ClsMaintainLog();
                    objLogtrace.WriteApplicationLog("ReqRespTagDetailsAPI", "OracleDataBaseConnection", "DecryptConnectionPassword", "Connection string not found.");
                }
                return connection;
            }
            catch (Exception ex)
            {
                ClsMaintainLog objLogtrace = new ClsMaintainLog();
                objLogtrace.WriteApplicationLog("ReqRespTagDetailsAPI", "OracleDataBaseConnection", "DecryptConnectionPassword", "Failed to read encrypted connection.");
                // Sets and returns the empty string; only a fixed message is logged, not the
                // exception text.
                return connection = "";
            }
        }

        #region Get_Xml_Data

        /// <summary>
        /// To Get XML Data 
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        public DataSet Get_Xml_Data(RequestEntity requestEntity)
        {
            // Created before the try, so the caller always gets a DataSet, which is empty if the
            // procedure call fails.
            DataSet dsXML_Data = new DataSet();
            OracleConnection objOracleConnection = new OracleConnection(GetConnectionString());
            // The procedure name comes from the appSettings key procToGetTagXMLData.
            string procToGetXMLData = Convert.ToString(ConfigurationManager.AppSettings["procToGetTagXMLData"]);
            // Open sits outside the try, so an error while opening reaches the caller instead of
            // the log.
            objOracleConnection.Open();
            try
            {
                OracleCommand objOracleCommand = new OracleCommand
                {
                    Connection = objOracleConnection,
                    CommandText = procToGetXMLData,
                    CommandType = System.Data.CommandType.StoredProcedure
                };

                // Parameters are bound by name. p_out is a ref cursor output, and the adapter
                // loads its rows as a table.
                objOracleCommand.Parameters.Add("p_tag_id", OracleType.VarChar).Value = requestEntity.TagId;
                objOracleCommand.Parameters.Add("p_veh_regno", OracleType.VarChar).Value = requestEntity.VehRegNo;
                objOracleCommand.Parameters.Add("p_out", OracleType.Cursor).Direction = ParameterDirection.Output;

                OracleDataAdapter objOracleDataAdapter = new OracleDataAdapter(objOracleCommand);
                // Fill runs the command itself, so no separate Execute call is needed.
                objOracleDataAdapter.Fill(dsXML_Data);

            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "Get_Xml_Data", "Entered into catch block: " + ex.Message);
            }
            finally
            {
                objOracleConnection.Close();
                objOracleConnection.Dispose();
            }
            return dsXML_Data;
        }

        #endregion

        #region SaveRequestRespose

        /// <summary>
        /// To Save Request and Response 
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="xmlReq"></param>
        /// <param name="xmlresp"></param>
        /// <returns></returns>
        public int SaveRequestRespose(RespTagDetails resp, string xmlReq, string xmlresp)
        {
            // Zero is also what the catch returns, so a result of 0 covers both a failure and a
            // procedure that outputs 0.
            int p_status = 0;
            OracleTransaction myTrans = null;
            OracleConnection objOracleConnection = new OracleConnection(GetConnectionString());
            // The procedure name comes from the appSettings key procToInsertDetails.
            string procToInsertDetails = Convert.ToString(ConfigurationManager.AppSettings["procToInsertDetails"]);

            try
            {
                OracleCommand objOracleCommand = new OracleCommand
                {
                    Connection = objOracleConnection,
                    CommandText = procToInsertDetails,
                    CommandType = System.Data.CommandType.StoredProcedure
                };

                // Header and transaction fields are bound directly from the parsed response. A
                // null Head, Txn or Resp throws, and the catch turns that into 0.
                objOracleCommand.Parameters.Add("p_ver", OracleType.VarChar).Value = resp.Head.Ver;
                objOracleCommand.Parameters.Add("p_ts", OracleType.VarChar).Value = resp.Head.Ts;
                objOracleCommand.Parameters.Add("p_orgid", OracleType.VarChar).Value = resp.Head.OrgId;
                objOracleCommand.Parameters.Add("p_msgid", OracleType.VarChar).Value = resp.Head.MsgId;
                objOracleCommand.Parameters.Add("p_txn_ts", OracleType.VarChar).Value = resp.Txn.Ts;
                objOracleCommand.Parameters.Add("p_orgtxnid", OracleType.VarChar).Value = resp.Txn.OrgTxnId;

                // With no Vehicle element, all seven vehicle parameters are still sent as empty
                // strings, so the procedure receives every argument.
                if (resp.Txn.Resp.Vehicle == null)
                {
                    objOracleCommand.Parameters.Add("p_tag_id", OracleType.VarChar).Value = "";
                    objOracleCommand.Parameters.Add("p_veh_reg_no", OracleType.VarChar).Value = "";
                    objOracleCommand.Parameters.Add("p_tid", OracleType.VarChar).Value = "";
                    objOracleCommand.Parameters.Add("p_veh_class", OracleType.VarChar).Value = "";
                    objOracleCommand.Parameters.Add("p_tag_status", OracleType.VarChar).Value = "";
                    objOracleCommand.Parameters.Add("p_exccode", OracleType.VarChar).Value = "";
                    objOracleCommand.Parameters.Add("p_comvehicle", OracleType.VarChar).Value = "";
                }
                else
                {
                    // Each Detail pair is matched on its upper-cased name, so "tagId" and "TAGID"
                    // both fill p_tag_id. Only names that occur add a parameter; ISSUEDATE, BANKID
                    // and unknown names add none. Example: details TagId=ABC and TagStatus=A add
                    // only p_tag_id and p_tag_status.
                    foreach (TxnRespVehicleDetails tran in resp.Txn.Resp.Vehicle.VehicleDetails)
                    {
                        foreach (Detail det in tran.Detail)
                        {
                            // A Detail with a null Name throws here, and the catch returns 0.
                            switch (det.Name.ToUpper())
                            {
                                case "VEHICLECLASS":
                                    // A null or empty value is sent as "".
                                    objOracleCommand.Parameters.Add("p_veh_class", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "TAGID":
                                    objOracleCommand.Parameters.Add("p_tag_id", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "TID":
                                    objOracleCommand.Parameters.Add("p_tid", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "TAGSTATUS":
                                    objOracleCommand.Parameters.Add("p_tag_status", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "REGNUMBER":
                                    objOracleCommand.Parameters.Add("p_veh_reg_no", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "COMVEHICLE":
                                    objOracleCommand.Parameters.Add("p_comvehicle", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "EXCCODE":
                                    objOracleCommand.Parameters.Add("p_exccode", OracleType.VarChar).Value = string.IsNullOrEmpty(det.Value) ? "" : det.Value;
                                    break;
                                case "ISSUEDATE":
                                    break;
                                case "BANKID":
                                    break;

                            }

                        }

                    }
                }
                // The request timestamp parameter reuses the header ts.
                objOracleCommand.Parameters.Add("p_reqs_timestamp", OracleType.VarChar).Value = resp.Head.Ts;
                objOracleCommand.Parameters.Add("p_resp_code", OracleType.VarChar).Value = resp.Txn.Resp.RespCode;
                objOracleCommand.Parameters.Add("p_resp_result", OracleType.VarChar).Value = resp.Txn.Resp.Result;
                // Resp.Ts is a DateTime, so Convert.ToString formats it using the current culture.
                objOracleCommand.Parameters.Add("p_resp_time_stamp", OracleType.VarChar).Value = Convert.ToString(resp.Txn.Resp.Ts);

                // The request and response XML values are passed through unchanged.
                objOracleCommand.Parameters.Add("p_req_xml_path", OracleType.VarChar).Value = xmlReq;
                objOracleCommand.Parameters.Add("p_resp_xml_path", OracleType.VarChar).Value =  xmlresp;
                objOracleCommand.Parameters.Add("p_txn_id", OracleType.VarChar).Value = resp.Txn.Id;

                // A numeric output read after execution becomes the method's result.
                objOracleCommand.Parameters.Add("p_out", OracleType.Number).Direction = System.Data.ParameterDirection.Output;
                // The connection opens only after every parameter is bound, so an error while
                // mapping the response never opens it.
                objOracleConnection.Open();
                // The single procedure call runs inside a transaction, and Commit runs only if
                // ExecuteNonQuery succeeds.
                myTrans = objOracleConnection.BeginTransaction();
                objOracleCommand.Transaction = myTrans;

                objOracleCommand.ExecuteNonQuery();
                myTrans.Commit();
                // The output passes through a string before the int conversion; for example, an
                // output of 1 gives 1.
                p_status = Convert.ToInt32(Convert.ToString(objOracleCommand.Parameters["p_out"].Value));

            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "SaveRequestRespose", "Entered into catch block: " + ex.Message);
                // Any failure, including one while mapping parameters, logs the message and
                // returns 0.
                return 0;
            }
            finally
            {
                // Runs after the catch's return as well, so the connection is closed on every
                // path.
                objOracleConnection.Close();
                objOracleConnection.Dispose();
            }
            return p_status;
        }

        #endregion

        #region ExecuteConfigValue

        /// <summary>
        /// Execute Config Value
        /// </summary>
        /// <param name="configdesc"></param>
        /// <returns></returns>
        public string ExecuteConfigValue(string configdesc)
        {
            // Opened before the try, so an error while opening reaches the caller.
            OracleConnection Conn = new OracleConnection(GetConnectionString());
            Conn.Open();
            // The SQL text is looked up in Query.xml under the ID GetConfigValue.
            string query = GetQuery("GetConfigValue");
            string dt = string.Empty;
            OracleCommand command = null;
            try
            {
                command = new OracleCommand();
                // The timeout is in seconds, which allows up to twenty minutes.
                command.CommandTimeout = 1200;
                command.Connection = Conn;
                // configdesc fills the {0} slot in the query text, with single quotes doubled, so
                // O'Brien becomes O''Brien. A null value formats as empty text.
                command.CommandText = string.Format(query, configdesc == null ? null : configdesc.Replace("'", "''"));
                // ExecuteScalar gives the first column of the first row. No row or a database null
                // becomes "" through Convert.ToString.
                dt = Convert.ToString(command.ExecuteScalar());
                command.Dispose();
                return dt;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "ExecuteConfigValue", "Entered into catch block: " + ex.Message);
                // dt is still "" when the failure happened before the scalar was read.
                return dt;
            }
            finally
            {
                if (command != null) command.Dispose();
                Conn.Close();
                Conn.Dispose();
            }
        }

        #endregion

        #region GetQuery

        /// <summary>
        /// GetQuery
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string GetQuery(string ID)
        {
            System.Xml.XmlTextReader reader = null;
            try
            {
                // The query file sits in the application base directory.
                string xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "Query.xml";
                reader = new XmlTextReader(xmlFilePath);
                // A null resolver stops the reader from fetching external references named in the
                // file.
                reader.XmlResolver = null;
                string query = string.Empty;
                string nodeName = "";
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Only SQL elements are considered. Their attributes are walked until
                            // ID is found, and the break then skips the rest.
                            if (reader.Name.Equals("SQL"))
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name.Equals("ID"))
                                    {
                                        nodeName = reader.Value;
                                        // Both sides are trimmed and lower-cased, so "
                                        // getConfigValue " matches "GetConfigValue". A null ID
                                        // throws, and the catch returns "".
                                        if (nodeName.Trim().ToLower() == ID.Trim().ToLower())
                                        {
                                            // ReadString takes the element's text content. If
                                            // several SQL elements share an ID, the last one read
                                            // wins.
                                            query = reader.ReadString();
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case XmlNodeType.Comment:
                            // Each comment goes into Queries under the most recent ID. nodeName is
                            // then cleared, so a second comment in a row uses the empty key.
                            Queries.Add(nodeName, reader.Value);
                            nodeName = "";
                            break;
                    }
                }
                // Returns "" when no SQL element matches the ID.
                return query;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "GetQuery", "Entered into catch block: " + Convert.ToString(ex.Message));
                return "";
            }
            finally
            {
                // Closes the file on every path, including after a caught exception.
                if (reader != null) reader.Close();
            }
        }

        #endregion

        #region ValidateInputRequest

        /// <summary>
        /// ValidateInputRequest
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        public bool ValidateInputRequest(RequestEntity requestEntity)
        {
            try
            {
                // The list comes from appSettings and is split on '|'. Example: "<|>|'" gives
                // three tokens, and any of them found in the tag ID, TID or vehicle number rejects
                // the request. A missing key makes Split throw, which returns false.
                string SpecialCharList = Convert.ToString(ConfigurationManager.AppSettings["SpecialCharList"]);
                string[] specialchar = SpecialCharList.Split('|');

                foreach (string splch in specialchar)
                {
                    // Empty tokens from "||" or a trailing '|' must be skipped, because
                    // Contains("") is always true and would reject every request.
                    if (String.IsNullOrEmpty(splch))
                    {
                        continue;
                    }
                    // A null TagId, TID or VehRegNo throws, and the catch turns that into false.
                    if (requestEntity.TagId.Contains(splch))
                    {
                        return false;
                    }
                    if (requestEntity.TID.Contains(splch))
                    {
                        return false;
                    }
                    if (requestEntity.VehRegNo.Contains(splch))
                    {
                        return false;
                    }
                }
                // Returns true only when no token appears in any of the three fields.
                return true;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "ValidateInputRequest", "Entered into catch block: " + Convert.ToString(ex.Message));
                return false;
            }
        }

        #endregion

        #region ConvertListToDataTable

        /// <summary>
        /// ToDataTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public DataTable ToDataTable<T>(IList<T> data)
        {
            // Columns follow the order TypeDescriptor reports for T's properties, and each column
            // takes its property's type.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            // One array is reused for every row. Rows.Add copies the values into the new row, so
            // overwriting the array on the next pass leaves earlier rows unchanged.
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }
            // An empty list gives a table with columns and no rows.
            return table;
        }

        #endregion

        #region Convert DataSet List JSON

        /// <summary>
        /// ConvertDataSetTojSonString
        /// </summary>
        /// <param name="datast"></param>
        /// <returns></returns>
        public string ConvertDataSetTojSonString(DataSet datast)
        {
            // Json.NET writes a DataSet as an object with one property per table name, each
            // holding an array of row objects. The output is indented.
            return JsonConvert.SerializeObject(datast, new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.Indented
            });
        }
        #endregion
    }
}
