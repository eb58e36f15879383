namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public partial class Service {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Namespace")]
        public string Namespace { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("XAddr")]
        public string XAddr { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Version")]
        public OnvifVersion Version { get; set; }
    }
}
