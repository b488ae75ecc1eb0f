/*
 * Exercises CommonDBConnection's lookups against live rows. Each test first writes the rows it
 * needs, through TestSupport.Sql or InsertRequestRow, then checks the header lookup, config reads
 * or input screening. The last two tests run in a fresh WebDomain so that they can choose which
 * settings file is in force.
 */
using ReqRespTagDetails.DBConnection;
using ReqRespTagDetails.Models;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// CommonDBConnection against the started MariaDB, through the System.Data.OracleClient stand-in.
    /// </summary>
    public class DataAccessTests
    {
        private readonly CommonDBConnection db = new CommonDBConnection();

        [Fact]
        public void GetXmlData_FindsTheHeaderRowByTagIdAndByRegistrationNumber()
        {
            // InsertRequestRow deletes any earlier row with this tag or registration number first,
            // so that reruns leave exactly one matching row.
            string msgId = TestSupport.InsertRequestRow("TESTTAG-DB", "TESTREG-DB", "TESTTID-DB");

            // Each lookup leaves the other key empty, so a match can only come from the one field
            // that is filled.
            DataTable byTagId = db.Get_Xml_Data(new RequestEntity { TagId = "TESTTAG-DB", VehRegNo = "" }).Tables[0];
            DataTable byRegNo = db.Get_Xml_Data(new RequestEntity { TagId = "", VehRegNo = "TESTREG-DB" }).Tables[0];

            Assert.Equal(1, byTagId.Rows.Count);
            Assert.Equal(msgId, byTagId.Rows[0]["MDGID"]);
            Assert.Equal(1, byRegNo.Rows.Count);
            Assert.Equal(msgId, byRegNo.Rows[0]["MDGID"]);
        }

        [Fact]
        public void ExecuteConfigValue_ReadsTheStoredValueAndKeepsAQuoteInsideTheLiteral()
        {
            TestSupport.Sql("REPLACE INTO tagdetails.CONFIG_MASTER (CONFIG_DESC, CONFIG_VALUE) VALUES (@p0, @p1)", "TEST_SETTING", "plain");
            // A description containing a quote must still be found, so the quote has to be escaped
            // or bound rather than end the SQL literal.
            TestSupport.Sql("REPLACE INTO tagdetails.CONFIG_MASTER (CONFIG_DESC, CONFIG_VALUE) VALUES (@p0, @p1)", "TEST_SETTING'S", "quoted");
            WebDomain web = TestSupport.InWebDomain(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            Assert.Equal("plain", web.ExecuteConfigValue("TEST_SETTING"));
            Assert.Equal("quoted", web.ExecuteConfigValue("TEST_SETTING'S"));
            // An injection-shaped description matches no row and must give the empty string, not
            // some other row's value.
            Assert.Equal("", web.ExecuteConfigValue("X' OR '1'='1"));
        }

        [Fact]
        public void ValidateInputRequest_RejectsABannedEntryInAnyFieldAndSkipsEmptyEntries()
        {
            // The settings with empty entries around and inside the banned list.
            string configurationFile = Path.GetTempFileName();
            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            XAttribute list = config.Descendants("add").First(add => (string)add.Attribute("key") == "SpecialCharList").Attribute("value");
            // A list such as x|y becomes |x||y|, which adds empty entries at both ends and between
            // items; those must be skipped rather than match every input.
            list.Value = "|" + list.Value.Replace("|", "||") + "|";
            config.Save(configurationFile);
            WebDomain web = TestSupport.InWebDomain(configurationFile);

            // Clean values pass; each following call puts an entry the test expects to be in
            // SpecialCharList into a different one of the three fields.
            Assert.True(web.ValidateInputRequest("TAG1", "TID1", "REG1"));
            Assert.False(web.ValidateInputRequest("TAG'1", "TID1", "REG1"));
            Assert.False(web.ValidateInputRequest("TAG1", "TID--1", "REG1"));
            Assert.False(web.ValidateInputRequest("TAG1", "TID1", "REG;1"));
        }
    }
}
