namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public partial class ProbeMatch {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Types")]
        public string Types { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Scopes")]
        public ScopesType Scopes { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("XAddrs")]
        public string XAddrs { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MetadataVersion")]
        public int MetadataVersion { get; set; }
    }
}
