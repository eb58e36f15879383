namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSource {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Framerate")]
        public float Framerate { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Resolution")]
        public VideoResolution Resolution { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token { get; set; }
    }
}
