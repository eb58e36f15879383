namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetImagingSettingsResponse", WrapperNamespace="http://www.onvif.org/ver20/imaging/wsdl", IsWrapped=true)]
    public partial class GetImagingSettingsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ImagingSettings")]
        public ImagingSettings20 ImagingSettings;
        
        public GetImagingSettingsResponse() {
        }
        
        public GetImagingSettingsResponse(ImagingSettings20 ImagingSettings) {
            this.ImagingSettings = ImagingSettings;
        }
    }
}
