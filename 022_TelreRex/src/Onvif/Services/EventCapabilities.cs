namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class EventCapabilities {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("XAddr")]
        public string XAddr { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WSSubscriptionPolicySupport")]
        public bool WSSubscriptionPolicySupport { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WSPullPointSupport")]
        public bool WSPullPointSupport { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("WSPausableSubscriptionManagerInterfaceSupport")]
        public bool WSPausableSubscriptionManagerInterfaceSupport { get; set; }
    }
}
