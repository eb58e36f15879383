namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZVector {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PanTilt")]
        public Vector2D PanTilt { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Zoom")]
        public Vector1D Zoom { get; set; }
    }
}
