using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System;

namespace Windmill.DataExchange.CAEdex.Core
{
    [GeneratedCodeAttribute("Xsd2Code", "1.0.0.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class CAEdex
    {

        private System.Collections.Generic.List<Windmill.DataExchange.CAEdex.Core.CAEdexAttribute> attributeField;

        private List<CAEdexEntry> entryField;

        private System.DateTime creationDateField;

        private string projectNameField;

        private string authorField;

        private CAEdexVersion versionField;

        private bool versionFieldSpecified;

        public CAEdex()
        {
            this.attributeField = new System.Collections.Generic.List<Windmill.DataExchange.CAEdex.Core.CAEdexAttribute>();
            this.entryField = new List<CAEdexEntry>();
        }

        [XmlElementAttribute("Attribute")]
        public virtual System.Collections.Generic.List<Windmill.DataExchange.CAEdex.Core.CAEdexAttribute> Attribute
        {
            get { return this.attributeField; }
            set { this.attributeField = value; }
        }

        [XmlElementAttribute("Entry")]
        public virtual List<CAEdexEntry> Entry
        {
            get { return this.entryField; }
            set { this.entryField = value; }
        }

        [XmlAttributeAttribute]
        public virtual System.DateTime creationDate
        {
            get { return this.creationDateField; }
            set { this.creationDateField = value; }
        }

        [XmlAttributeAttribute()]
        public virtual string projectName
        {
            get { return this.projectNameField; }
            set { this.projectNameField = value; }
        }

        [XmlAttributeAttribute()]
        public virtual string author
        {
            get { return this.authorField; }
            set { this.authorField = value; }
        }

        [XmlAttributeAttribute()]
        public virtual CAEdexVersion version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }

        [XmlIgnoreAttribute()]
        public virtual bool versionSpecified
        {
            get { return this.versionFieldSpecified; }
            set { this.versionFieldSpecified = value; }
        }
    }

    [GeneratedCodeAttribute("Xsd2Code", "1.0.0.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class CAEdexAttribute
    {

        private string nameField;

        private string valueField;

        [XmlAttributeAttribute()]
        public virtual string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        [XmlAttributeAttribute()]
        public virtual string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }

    [GeneratedCodeAttribute("Xsd2Code", "1.0.0.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class CAEdexEntry
    {

        private List<CAEdexEntryAttribute> attributeField;

        private  List<CAEdexEntryChildRef> childRefField;

        private int idField;

        private string typeField;

        public CAEdexEntry()
        {
            this.attributeField = new System.Collections.Generic.List<CAEdexEntryAttribute>();
            this.childRefField = new System.Collections.Generic.List<CAEdexEntryChildRef>();
        }

        [XmlElementAttribute("Attribute")]
        public virtual System.Collections.Generic.List<CAEdexEntryAttribute> Attribute
        {
            get { return this.attributeField; }
            set { this.attributeField = value; }
        }

        [XmlElementAttribute("ChildRef")]
        public virtual List<CAEdexEntryChildRef> ChildRef
        {
            get { return this.childRefField; }
            set { this.childRefField = value; }
        }

        [XmlAttributeAttribute]
        public virtual int id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [XmlAttributeAttribute]
        public virtual string type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }
    }

    [GeneratedCodeAttribute("Xsd2Code", "1.0.0.1")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class CAEdexEntryAttribute
    {

        private string nameField;

        private string valueField;

        private string tokenIdField;

        [XmlAttributeAttribute()]
        public virtual string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        [XmlAttributeAttribute()]
        public virtual string value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }

        [XmlAttributeAttribute()]
        public virtual string tokenId
        {
            get { return this.tokenIdField; }
            set { this.tokenIdField = value; }
        }
    }
}
