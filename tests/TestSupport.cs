using MySqlConnector;
using ReqRespTagDetails.Areas.HelpPage;
using ReqRespTagDetails.DBConnection;
using ReqRespTagDetails.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Description;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// The checkout's folders, and SQL against the started MariaDB as the service's own user.
    /// </summary>
    internal static class TestSupport
    {
        public const string BaseUrl = "http://127.0.0.1:8080/";

        public static readonly string Root = FindRoot();

        public static readonly string WebRoot = Path.Combine(Root, "src");

        static TestSupport()
        {
            // The web application runs from its web root, where the certificate's relative path starts.
            Environment.CurrentDirectory = WebRoot;
        }

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "run.sh")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        /// <summary>
        /// A row of the partner stand-in's data file, as name and value pairs in the file's order.
        /// </summary>
        public static List<KeyValuePair<string, string>> Vehicle(int row)
        {
            string[] lines = File.ReadAllLines(Path.Combine(Root, "stubs", "PartnerServer", "Vehicles.csv"));
            string[] values = lines[row].Split(',');
            return lines[0].Split(',').Select((name, i) => new KeyValuePair<string, string>(name, values[i])).ToList();
        }

        /// <summary>
        /// The project's code in an application domain set up as ASP.NET sets up the web application's: its base folder
        /// ends with a separator, which GetQuery's path needs, and its settings come from the given file.
        /// </summary>
        public static WebDomain InWebDomain(string configurationFile)
        {
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                ConfigurationFile = configurationFile
            };
            AppDomain domain = AppDomain.CreateDomain("web" + Guid.NewGuid(), null, setup);
            return (WebDomain)domain.CreateInstanceAndUnwrap(typeof(WebDomain).Assembly.FullName, typeof(WebDomain).FullName);
        }

        public static object Sql(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(CommonDBConnection.DecryptConnectionPassword()))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Replaces the header rows of a tag with one row; the message id is new each time.
        /// </summary>
        public static string InsertRequestRow(string tagId, string vehRegNo, string tid)
        {
            string msgId = "MSG" + DateTime.Now.Ticks;
            Sql("DELETE FROM tagdetails.TAG_REQ_DATA WHERE TAGID = @p0 OR VEHICLEREGNO = @p1", tagId, vehRegNo);
            Sql("INSERT INTO tagdetails.TAG_REQ_DATA (TAGID, VEHICLEREGNO, TID, H_VER, ORG_ID, MDGID, TXN_ID, TXN_TS, NOTE, REFID, REFURL, TYPE, ORG_TXNID)"
                + " VALUES (@p0, @p1, @p2, '1.0', 'ORG1', @p3, @p4, '2026-12-13T10:00:00', '', 'REF1', 'http://127.0.0.1/', 'FetchTagDetails', @p5)",
                tagId, vehRegNo, tid, msgId, "TXN" + msgId, "ORG" + msgId);
            return msgId;
        }
    }

    /// <summary>
    /// The project's calls that need a domain of their own: see TestSupport.InWebDomain.
    /// </summary>
    public class WebDomain : MarshalByRefObject
    {
        public string ExecuteConfigValue(string configdesc)
        {
            return new CommonDBConnection().ExecuteConfigValue(configdesc);
        }

        public bool ValidateInputRequest(string tagId, string tid, string vehRegNo)
        {
            return new CommonDBConnection().ValidateInputRequest(new RequestEntity { TagId = tagId, TID = tid, VehRegNo = vehRegNo });
        }

        /// <summary>
        /// Here, since System.Web's HttpUtility swaps Mono's settings for a web host's in the domain that calls it.
        /// </summary>
        public string GetFriendlyId(string method, string relativePath)
        {
            return new ApiDescription { HttpMethod = new HttpMethod(method), RelativePath = relativePath }.GetFriendlyId();
        }
    }
}
