namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModifyPresetTour", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class ModifyPresetTourRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken")]
        public string ProfileToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("PresetTour")]
        public PresetTour PresetTour;
        
        public ModifyPresetTourRequest() {
        }
        
        public ModifyPresetTourRequest(string ProfileToken, PresetTour PresetTour) {
            this.ProfileToken = ProfileToken;
            this.PresetTour = PresetTour;
        }
    }
}
