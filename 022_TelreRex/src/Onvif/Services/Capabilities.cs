namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Capabilities {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Device")]
        public DeviceCapabilities Device { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Events")]
        public EventCapabilities Events { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Imaging")]
        public ImagingCapabilities Imaging { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Media")]
        public MediaCapabilities Media { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PTZ")]
        public PTZCapabilities PTZ { get; set; }
    }
}
