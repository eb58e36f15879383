namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class H264Configuration {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("GovLength")]
        public int GovLength { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("H264Profile")]
        public H264Profile H264Profile { get; set; }
    }
}
