using ReqRespTagDetails.Models.XmlReq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ReqRespTagDetails.XmlFileProcess
{
    /// <summary>
    /// Turns the request object into the XML text sent to the partner.
    /// </summary>
    public class CreateXML
    {
        /// <summary>
        /// Serializes the request, root in the schema namespace, as UTF-8 XML text.
        /// </summary>
        public string CreatedXML(ReqTagDetails reqTagDetails)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ReqTagDetails));
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    serializer.Serialize(writer, reqTagDetails);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
