namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOptionsResponse", WrapperNamespace="http://www.onvif.org/ver20/imaging/wsdl", IsWrapped=true)]
    public partial class GetOptionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ImagingOptions")]
        public ImagingOptions20 ImagingOptions;
        
        public GetOptionsResponse() {
        }
        
        public GetOptionsResponse(ImagingOptions20 ImagingOptions) {
            this.ImagingOptions = ImagingOptions;
        }
    }
}
