namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetVideoEncoderConfiguration", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetVideoEncoderConfigurationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configuration")]
        public VideoEncoderConfiguration Configuration;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence")]
        public bool ForcePersistence;
        
        public SetVideoEncoderConfigurationRequest() {
        }
        
        public SetVideoEncoderConfigurationRequest(VideoEncoderConfiguration Configuration, bool ForcePersistence) {
            this.Configuration = Configuration;
            this.ForcePersistence = ForcePersistence;
        }
    }
}
