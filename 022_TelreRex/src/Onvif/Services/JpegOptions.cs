namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class JpegOptions {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable")]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange")]
        public IntRange FrameRateRange { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange")]
        public IntRange EncodingIntervalRange { get; set; }
    }
}
