namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderConfiguration {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string Name { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("UseCount")]
        public int UseCount { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Encoding")]
        public VideoEncoding Encoding { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Resolution")]
        public VideoResolution Resolution { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Quality")]
        public float Quality { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RateControl")]
        public VideoRateControl RateControl { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MPEG4")]
        public Mpeg4Configuration MPEG4 { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("H264")]
        public H264Configuration H264 { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Multicast")]
        public MulticastConfiguration Multicast { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout")]
        public string SessionTimeout { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }
}
