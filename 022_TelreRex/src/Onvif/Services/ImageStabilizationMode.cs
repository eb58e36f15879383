namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum ImageStabilizationMode {
        
        /// <remarks/>
        OFF,
        
        /// <remarks/>
        ON,
        
        /// <remarks/>
        AUTO,
        
        /// <remarks/>
        Extended,
    }
}
