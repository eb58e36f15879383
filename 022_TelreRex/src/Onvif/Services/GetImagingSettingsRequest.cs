namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetImagingSettings", WrapperNamespace="http://www.onvif.org/ver20/imaging/wsdl", IsWrapped=true)]
    public partial class GetImagingSettingsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken")]
        public string VideoSourceToken;
        
        public GetImagingSettingsRequest() {
        }
        
        public GetImagingSettingsRequest(string VideoSourceToken) {
            this.VideoSourceToken = VideoSourceToken;
        }
    }
}
