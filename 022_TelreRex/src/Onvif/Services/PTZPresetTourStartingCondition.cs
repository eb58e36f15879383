namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPresetTourStartingCondition {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RecurringTime")]
        public int RecurringTime { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecurringTimeSpecified { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RecurringDuration")]
        public string RecurringDuration { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RandomPresetOrder")]
        public bool RandomPresetOrder { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RandomPresetOrderSpecified { get; set; }
    }
}
