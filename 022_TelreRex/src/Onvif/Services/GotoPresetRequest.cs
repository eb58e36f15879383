namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GotoPreset", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GotoPresetRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken")]
        public string ProfileToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("PresetToken")]
        public string PresetToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("Speed")]
        public PTZSpeed Speed;
        
        public GotoPresetRequest() {
        }
        
        public GotoPresetRequest(string ProfileToken, string PresetToken, PTZSpeed Speed) {
            this.ProfileToken = ProfileToken;
            this.PresetToken = PresetToken;
            this.Speed = Speed;
        }
    }
}
