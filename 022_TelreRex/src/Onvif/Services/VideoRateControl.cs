namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoRateControl {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FrameRateLimit")]
        public int FrameRateLimit { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EncodingInterval")]
        public int EncodingInterval { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BitrateLimit")]
        public int BitrateLimit { get; set; }
    }
}
