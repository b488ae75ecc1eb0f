// Stand-in for the partner's tag-details server, which can't be had here. An HttpListener on 127.0.0.1 reads the posted
// ReqTagDetails, looks the vehicle up by tag id, TID or registration number in Vehicles.csv beside it, and answers a
// RespTagDetails signed with its own key (PartnerTagDetails.pfx; its certificate is src/Certificate/PartnerTagDetails.cer).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace PartnerServer
{
    public static class Program
    {
        private static readonly XNamespace Schema = "http://npci.org/etc/schema/";

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8081/";
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string[][] vehicles = File.ReadAllLines(Path.Combine(folder, "Vehicles.csv"))
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(','))
                .ToArray();
            RSA key = new X509Certificate2(Path.Combine(folder, "PartnerTagDetails.pfx"), "partner").GetRSAPrivateKey();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Partner stand-in listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    byte[] reply = Encoding.UTF8.GetBytes(Answer(XDocument.Parse(body), vehicles, key));
                    context.Response.ContentType = "application/xml";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    try
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Echoes the request's head and transaction and adds a Resp: the vehicle's details from the data file, or a
        /// failure when no row has the request's tag id, TID or registration number.
        /// </summary>
        private static string Answer(XDocument request, string[][] vehicles, RSA key)
        {
            XElement head = request.Root.Element("Head");
            XElement txn = request.Root.Element("Txn");
            XElement vehicle = txn.Element("Vehicle");
            string[] names = vehicles[0];
            string[] found = vehicles.Skip(1).FirstOrDefault(row =>
                Matches(row[Array.IndexOf(names, "TAGID")], vehicle.Attribute("tagId"))
                || Matches(row[Array.IndexOf(names, "TID")], vehicle.Attribute("TID"))
                || Matches(row[Array.IndexOf(names, "REGNUMBER")], vehicle.Attribute("vehicleRegNo")));
            string now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

            XElement resp = new XElement("Resp",
                new XAttribute("ts", now),
                new XAttribute("result", found == null ? "FAILURE" : "SUCCESS"),
                new XAttribute("respCode", found == null ? "101" : "000"),
                new XAttribute("totReqCnt", "1"),
                new XAttribute("successReqCnt", found == null ? "0" : "1"));
            if (found != null)
            {
                resp.Add(new XElement("Vehicle", new XAttribute("errCode", "000"),
                    new XElement("VehicleDetails", names.Select((name, i) =>
                        new XElement("Detail", new XAttribute("name", name), new XAttribute("value", found[i]))))));
            }
            XElement root = new XElement(Schema + "RespTagDetails",
                new XAttribute(XNamespace.Xmlns + "etc", Schema.NamespaceName),
                new XElement("Head", head.Attribute("ver"), new XAttribute("ts", now), head.Attribute("orgId"), head.Attribute("msgId")),
                new XElement("Txn", txn.Attributes().Where(a => !a.IsNamespaceDeclaration), resp));
            return Sign(root, key);
        }

        private static bool Matches(string value, XAttribute requested)
        {
            return requested != null && requested.Value.Length > 0 && requested.Value == value;
        }

        /// <summary>
        /// rsa-sha256 over the whole document (enveloped, sha256 digest), the Signature appended as the root's last child.
        /// </summary>
        private static string Sign(XElement root, RSA key)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(root.ToString(SaveOptions.DisableFormatting));
            SignedXml signedXml = new SignedXml(doc) { SigningKey = key };
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            Reference reference = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            return doc.OuterXml;
        }
    }
}
