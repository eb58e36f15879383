namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class WhiteBalanceOptions20 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Mode")]
        public WhiteBalanceMode[] Mode { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("YrGain")]
        public FloatRange YrGain { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("YbGain")]
        public FloatRange YbGain { get; set; }
    }
}
