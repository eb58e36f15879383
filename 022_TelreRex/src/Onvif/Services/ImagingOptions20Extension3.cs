namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingOptions20Extension3 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ToneCompensationOptions")]
        public ToneCompensationOptions ToneCompensationOptions { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DefoggingOptions")]
        public DefoggingOptions DefoggingOptions { get; set; }
    }
}
