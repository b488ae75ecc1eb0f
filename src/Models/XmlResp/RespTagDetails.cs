namespace ReqRespTagDetails.Models.XmlResp
{
    /// <summary>
    /// Root of the partner's reply, qualified with the schema namespace like the request root; its
    /// Head and Txn children are unqualified.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://npci.org/etc/schema/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://npci.org/etc/schema/", IsNullable = false)]
    public class RespTagDetails
    {
        [System.Xml.Serialization.XmlElementAttribute("Head", Namespace = "")]
        public RespHead Head { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Txn", Namespace = "")]
        public Txn Txn { get; set; }
    }

    /// <summary>
    /// Head of the reply. Not named Head, so that the controller's Head stays the request's.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RespHead
    {
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ver", Namespace = "")]
        public string Ver { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ts", Namespace = "")]
        public string Ts { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "orgId", Namespace = "")]
        public string OrgId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "msgId", Namespace = "")]
        public string MsgId { get; set; }
    }
}
