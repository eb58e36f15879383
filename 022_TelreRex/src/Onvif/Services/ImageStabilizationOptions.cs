namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImageStabilizationOptions {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Mode")]
        public ImageStabilizationMode[] Mode { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Level")]
        public FloatRange Level { get; set; }
    }
}
