namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaUri {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Uri")]
        public string Uri { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("InvalidAfterConnect")]
        public bool InvalidAfterConnect { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("InvalidAfterReboot")]
        public bool InvalidAfterReboot { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Timeout")]
        public string Timeout { get; set; }
    }
}
