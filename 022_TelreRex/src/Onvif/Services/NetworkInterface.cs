namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterface {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Enabled")]
        public bool Enabled { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Info")]
        public NetworkInterfaceInfo Info { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("IPv4")]
        public IPv4NetworkInterface IPv4 { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token { get; set; }
    }
}
