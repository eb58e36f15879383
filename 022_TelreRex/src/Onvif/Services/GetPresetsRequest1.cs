namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresets", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetsRequest1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken")]
        public string ProfileToken;
        
        public GetPresetsRequest1() {
        }
        
        public GetPresetsRequest1(string ProfileToken) {
            this.ProfileToken = ProfileToken;
        }
    }
}
