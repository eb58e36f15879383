namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The body of a WS-Discovery probe answer (d:ProbeMatches): one match for each device that
    /// answered the probe.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    [System.Xml.Serialization.XmlRootAttribute("ProbeMatches", Namespace="http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public partial class ProbeResponse {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ProbeMatch")]
        public ProbeMatch[] ProbeMatch { get; set; }
    }
}
