/*
 * Maps the Txn part of a tag detail response for XmlSerializer. A Txn with transaction attributes
 * holds one Resp, which holds an optional Vehicle with any number of VehicleDetails, each a list
 * of name/value Detail entries. SaveRequestRespose walks these Detail entries by name to fill its
 * vehicle parameters. Unlike the request model, properties are PascalCase and the wire names are
 * given explicitly in AttributeName.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

namespace ReqRespTagDetails.Models.XmlResp
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Txn
    {

        /// <summary>
        /// Binds the Resp child element. When it is absent, the property stays null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Resp", Namespace = "")]
        public TxnResp Resp { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "id", Namespace = "")]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "note", Namespace = "")]
        public string Note { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "refId", Namespace = "")]
        public string RefId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "refUrl", Namespace = "")]
        public string RefUrl { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ts", Namespace = "")]
        public string Ts { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "type", Namespace = "")]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "orgTxnId", Namespace = "")]
        public string OrgTxnId { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnResp
    {
        [System.Xml.Serialization.XmlElementAttribute("Vehicle", Namespace = "")]
        public TxnRespVehicle Vehicle { get; set; }

        /// <summary>
        /// As a DateTime, ts must be in a form XmlSerializer parses as xs:dateTime; otherwise
        /// deserialization fails.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ts", Namespace = "")]
        public DateTime Ts { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "result", Namespace = "")]
        public string Result { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "respCode", Namespace = "")]
        public string RespCode { get; set; }

        /// <summary>
        /// The request counts are kept as strings, so no numeric parsing happens during
        /// deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "totReqCnt", Namespace = "")]
        public string TotReqCnt { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "successReqCnt", Namespace = "")]
        public string SuccessReqCnt { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnRespVehicle
    {
        /// <summary>
        /// XmlElement on a list means repeated VehicleDetails elements sit directly under Vehicle,
        /// with no wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("VehicleDetails", Namespace = "")]
        public List<TxnRespVehicleDetails> VehicleDetails { get; set; }

        /// <summary>
        /// The error code is carried as an attribute on the Vehicle element itself.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "errCode", Namespace = "")]
        public string ErrCode { get; set; }

    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnRespVehicleDetails
    {
        /// <summary>
        /// Repeated Detail elements sit directly under each VehicleDetails, again with no wrapper.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Detail", Namespace = "")]
        public List<Detail> Detail { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Detail
    {

        /// <summary>
        /// SaveRequestRespose matches Name case-insensitively against a fixed set of detail names
        /// and uses Value for the matching parameter.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "name", Namespace = "")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "value", Namespace = "")]
        public string Value { get; set; }
    }

}
