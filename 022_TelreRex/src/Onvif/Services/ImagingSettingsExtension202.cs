namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettingsExtension202 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public ImagingSettingsExtension203 Extension { get; set; }
    }
}
