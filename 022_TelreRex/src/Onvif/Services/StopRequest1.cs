namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Stop", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class StopRequest1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken")]
        public string ProfileToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("PanTilt")]
        public bool PanTilt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("Zoom")]
        public bool Zoom;
        
        public StopRequest1() {
        }
        
        public StopRequest1(string ProfileToken, bool PanTilt, bool Zoom) {
            this.ProfileToken = ProfileToken;
            this.PanTilt = PanTilt;
            this.Zoom = Zoom;
        }
    }
}
