namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPresetTourPresetDetailOptions {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PresetToken")]
        public string[] PresetToken { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Home")]
        public bool Home { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HomeSpecified { get; set; }
    }
}
