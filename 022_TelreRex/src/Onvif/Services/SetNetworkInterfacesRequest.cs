namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkInterfaces", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetNetworkInterfacesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("InterfaceToken")]
        public string InterfaceToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkInterface")]
        public NetworkInterfaceSetConfiguration NetworkInterface;
        
        public SetNetworkInterfacesRequest() {
        }
        
        public SetNetworkInterfacesRequest(string InterfaceToken, NetworkInterfaceSetConfiguration NetworkInterface) {
            this.InterfaceToken = InterfaceToken;
            this.NetworkInterface = NetworkInterface;
        }
    }
}
