namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingOptions20Extension {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ImageStabilization")]
        public ImageStabilizationOptions ImageStabilization { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Extension")]
        public ImagingOptions20Extension2 Extension { get; set; }
    }
}
