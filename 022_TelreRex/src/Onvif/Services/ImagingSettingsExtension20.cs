namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettingsExtension20 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ImageStabilization")]
        public ImageStabilization ImageStabilization { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public ImagingSettingsExtension202 Extension { get; set; }
    }
}
