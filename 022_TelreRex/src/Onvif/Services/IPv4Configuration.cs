namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4Configuration {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Manual")]
        public PrefixedIPv4Address[] Manual { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LinkLocal")]
        public PrefixedIPv4Address LinkLocal { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP")]
        public PrefixedIPv4Address FromDHCP { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DHCP")]
        public bool DHCP { get; set; }
    }
}
