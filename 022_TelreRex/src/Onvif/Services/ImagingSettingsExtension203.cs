namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettingsExtension203 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ToneCompensation")]
        public ToneCompensation ToneCompensation { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Defogging")]
        public Defogging Defogging { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("NoiseReduction")]
        public NoiseReduction NoiseReduction { get; set; }
    }
}
