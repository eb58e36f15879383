namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingOptions20 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BacklightCompensation")]
        public BacklightCompensationOptions20 BacklightCompensation { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Brightness")]
        public FloatRange Brightness { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation")]
        public FloatRange ColorSaturation { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Contrast")]
        public FloatRange Contrast { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exposure")]
        public ExposureOptions20 Exposure { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Focus")]
        public FocusOptions20 Focus { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilterModes")]
        public IrCutFilterMode[] IrCutFilterModes { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sharpness")]
        public FloatRange Sharpness { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WideDynamicRange")]
        public WideDynamicRangeOptions20 WideDynamicRange { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WhiteBalance")]
        public WhiteBalanceOptions20 WhiteBalance { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public ImagingOptions20Extension Extension { get; set; }
    }
}
