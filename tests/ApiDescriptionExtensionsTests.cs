/*
 * Checks the id format GetFriendlyId builds, calling it through a WebDomain because that call
 * needs a domain set up like the web host's.
 */
using System;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    public class ApiDescriptionExtensionsTests
    {
        [Fact]
        public void GetFriendlyId_JoinsMethodPathWithoutBracesAndQueryKeysWithDotsAsDashes()
        {
            WebDomain web = TestSupport.InWebDomain(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            Assert.Equal("POST-api-values", web.GetFriendlyId("POST", "api/values"));
            // Slashes become dashes and braces drop; after the query mark, each key is joined with
            // an underscore, its dot becomes a dash, and its value is dropped.
            Assert.Equal("GET-api-values-id_a-b_c", web.GetFriendlyId("GET", "api/values/{id}?a.b={x}&c={y}"));
        }
    }
}
