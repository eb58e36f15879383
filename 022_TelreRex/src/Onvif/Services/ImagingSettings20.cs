namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettings20 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BacklightCompensation")]
        public BacklightCompensation20 BacklightCompensation { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Brightness")]
        public float Brightness { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrightnessSpecified { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation")]
        public float ColorSaturation { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColorSaturationSpecified { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Contrast")]
        public float Contrast { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastSpecified { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exposure")]
        public Exposure20 Exposure { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Focus")]
        public FocusConfiguration20 Focus { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilter")]
        public IrCutFilterMode IrCutFilter { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrCutFilterSpecified { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sharpness")]
        public float Sharpness { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SharpnessSpecified { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WideDynamicRange")]
        public WideDynamicRange20 WideDynamicRange { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WhiteBalance")]
        public WhiteBalance20 WhiteBalance { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public ImagingSettingsExtension20 Extension { get; set; }
    }
}
