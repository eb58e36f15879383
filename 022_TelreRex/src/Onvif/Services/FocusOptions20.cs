namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FocusOptions20 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AutoFocusModes")]
        public AutoFocusMode[] AutoFocusModes { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DefaultSpeed")]
        public FloatRange DefaultSpeed { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("NearLimit")]
        public FloatRange NearLimit { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FarLimit")]
        public FloatRange FarLimit { get; set; }
    }
}
