namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class StreamSetup {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Stream")]
        public StreamType Stream { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Transport")]
        public Transport Transport { get; set; }
    }
}
