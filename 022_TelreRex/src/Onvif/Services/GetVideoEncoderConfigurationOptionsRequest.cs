namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurationOptions", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoEncoderConfigurationOptionsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken")]
        public string ConfigurationToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken")]
        public string ProfileToken;
        
        public GetVideoEncoderConfigurationOptionsRequest() {
        }
        
        public GetVideoEncoderConfigurationOptionsRequest(string ConfigurationToken, string ProfileToken) {
            this.ConfigurationToken = ConfigurationToken;
            this.ProfileToken = ProfileToken;
        }
    }
}
