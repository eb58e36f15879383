namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutputSettings {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Mode")]
        public RelayMode Mode { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DelayTime")]
        public string DelayTime { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("IdleState")]
        public RelayIdleState IdleState { get; set; }
    }
}
