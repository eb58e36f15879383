namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Space2DDescription {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("URI")]
        public string URI { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("XRange")]
        public FloatRange XRange { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("YRange")]
        public FloatRange YRange { get; set; }
    }
}
