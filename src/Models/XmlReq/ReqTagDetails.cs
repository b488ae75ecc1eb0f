/*
 * Describes the tag detail request XML for XmlSerializer. A root ReqTagDetails element holds a
 * Head and a Txn, and the Txn may carry a Vehicle element. Attribute names on the wire are taken
 * from the property names, which is why most of them are camelCase. The root is bound to the
 * schema namespace set on its attributes, while Head and Txn are written as unqualified children.
 */
using System.Web;
using System.Xml.Serialization;

namespace ReqRespTagDetails.Models.XmlReq
{
    /// <summary>
    /// AnonymousType keeps the class from being emitted as a named schema type. IsNullable false
    /// means a null root is not written as a nil element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://npci.org/etc/schema/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://npci.org/etc/schema/", IsNullable = false)]
    public class ReqTagDetails
    {

        private Head headField;

        private Txn txnField;

        /// <summary>
        /// Namespace "" keeps the Head element unqualified even though the root is qualified.
        /// Without it, Head would inherit the root's namespace, and a document with a plain Head
        /// would no longer bind to this property.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public Head Head
        {
            get
            {
                return this.headField;
            }
            set
            {
                this.headField = value;
            }
        }

        /// <summary>
        /// Same unqualified rule as Head, for the Txn element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public Txn Txn
        {
            get
            {
                return this.txnField;
            }
            set
            {
                this.txnField = value;
            }
        }
    }

    /// <summary>
    /// Message header attributes. The XmlRoot lets the class also be serialized on its own as an
    /// unqualified root.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Head
    {

        private string verField;

        private string tsField;

        private string orgIdField;

        private string msgIdField;

        /// <summary>
        /// With no name given, the attribute takes the property name, so renaming ver, ts, orgId or
        /// msgId changes the XML itself.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ver
        {
            get
            {
                return this.verField;
            }
            set
            {
                this.verField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ts
        {
            get
            {
                return this.tsField;
            }
            set
            {
                this.tsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string orgId
        {
            get
            {
                return this.orgIdField;
            }
            set
            {
                this.orgIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string msgId
        {
            get
            {
                return this.msgIdField;
            }
            set
            {
                this.msgIdField = value;
            }
        }
    }

    /// <summary>
    /// Request transaction: an optional Vehicle child plus its identifying attributes. It shares
    /// the class name Txn with the response model in Models.XmlResp, so code importing both
    /// namespaces must qualify the name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Txn
    {

        private TxnVehicle vehicleField;

        private string idField;

        private string noteField;

        private string refIdField;

        private string refUrlField;

        /// <summary>
        /// ts is kept as raw text here, unlike the response's Resp.Ts, which is parsed as a
        /// DateTime.
        /// </summary>
        private string tsField;

        private string typeField;

        private string orgTxnIdField;

        /// <summary>
        /// With no XmlElement attribute, this is written as a child element named after the
        /// property. When the element is absent, the property stays null.
        /// </summary>
        public TxnVehicle Vehicle
        {
            get
            {
                return this.vehicleField;
            }
            set
            {
                this.vehicleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string note
        {
            get
            {
                return this.noteField;
            }
            set
            {
                this.noteField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string refId
        {
            get
            {
                return this.refIdField;
            }
            set
            {
                this.refIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string refUrl
        {
            get
            {
                return this.refUrlField;
            }
            set
            {
                this.refUrlField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ts
        {
            get
            {
                return this.tsField;
            }
            set
            {
                this.tsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string orgTxnId
        {
            get
            {
                return this.orgTxnIdField;
            }
            set
            {
                this.orgTxnIdField = value;
            }
        }
    }

    /// <summary>
    /// Carries the vehicle lookup keys as three attributes. The property names, including the
    /// upper-case TID, are the exact wire names.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnVehicle
    {

        private string tIDField;

        private string vehicleRegNoField;

        private string tagIdField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TID
        {
            get
            {
                return this.tIDField;
            }
            set
            {
                this.tIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string vehicleRegNo
        {
            get
            {
                return this.vehicleRegNoField;
            }
            set
            {
                this.vehicleRegNoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tagId
        {
            get
            {
                return this.tagIdField;
            }
            set
            {
                this.tagIdField = value;
            }
        }
    }


}
