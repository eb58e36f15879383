namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderOptionsExtension {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("JPEG")]
        public JpegOptions2 JPEG { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MPEG4")]
        public Mpeg4Options2 MPEG4 { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("H264")]
        public H264Options2 H264 { get; set; }
    }
}
