namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkProtocol {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NetworkProtocolType Name { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Enabled")]
        public bool Enabled { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Port")]
        public int[] Port { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public NetworkProtocolExtension Extension { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }
}
