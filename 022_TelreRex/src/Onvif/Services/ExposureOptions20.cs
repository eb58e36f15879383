namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ExposureOptions20 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Mode")]
        public ExposureMode[] Mode { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Priority")]
        public ExposurePriority[] Priority { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MinExposureTime")]
        public FloatRange MinExposureTime { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MaxExposureTime")]
        public FloatRange MaxExposureTime { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MinGain")]
        public FloatRange MinGain { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MaxGain")]
        public FloatRange MaxGain { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MinIris")]
        public FloatRange MinIris { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MaxIris")]
        public FloatRange MaxIris { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExposureTime")]
        public FloatRange ExposureTime { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Gain")]
        public FloatRange Gain { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Iris")]
        public FloatRange Iris { get; set; }
    }
}
