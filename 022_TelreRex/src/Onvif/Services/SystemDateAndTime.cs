namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemDateAndTime {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DateTimeType")]
        public string DateTimeType { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DaylightSavings")]
        public bool DaylightSavings { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("UTCDateTime")]
        public DateTime UTCDateTime { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LocalDateTime")]
        public DateTime LocalDateTime { get; set; }
    }
}
