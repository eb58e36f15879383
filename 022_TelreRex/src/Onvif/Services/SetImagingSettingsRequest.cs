namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetImagingSettings", WrapperNamespace="http://www.onvif.org/ver20/imaging/wsdl", IsWrapped=true)]
    public partial class SetImagingSettingsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken")]
        public string VideoSourceToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("ImagingSettings")]
        public ImagingSettings20 ImagingSettings;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence")]
        public bool ForcePersistence;
        
        public SetImagingSettingsRequest() {
        }
        
        public SetImagingSettingsRequest(string VideoSourceToken, ImagingSettings20 ImagingSettings, bool ForcePersistence) {
            this.VideoSourceToken = VideoSourceToken;
            this.ImagingSettings = ImagingSettings;
            this.ForcePersistence = ForcePersistence;
        }
    }
}
