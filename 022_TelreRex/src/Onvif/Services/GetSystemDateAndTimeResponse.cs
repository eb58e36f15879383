namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemDateAndTimeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetSystemDateAndTimeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SystemDateAndTime")]
        public SystemDateAndTime SystemDateAndTime;
        
        public GetSystemDateAndTimeResponse() {
        }
        
        public GetSystemDateAndTimeResponse(SystemDateAndTime SystemDateAndTime) {
            this.SystemDateAndTime = SystemDateAndTime;
        }
    }
}
