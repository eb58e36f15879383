namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", ConfigurationName="Services.DeviceIOPort")]
    public interface DeviceIOPort {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetDigitalInputsResponse> GetDigitalInputsAsync(GetDigitalInputsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetDigitalInputConfigurationOptionsResponse> GetDigitalInputConfigurationOptionsAsync(GetDigitalInputConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetDigitalInputConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<SetDigitalInputConfigurationsResponse> SetDigitalInputConfigurationsAsync(SetDigitalInputConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetRelayOutputsResponse1> GetRelayOutputsAsync(GetRelayOutputsRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<GetRelayOutputOptionsResponse> GetRelayOutputOptionsAsync(GetRelayOutputOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetRelayOutputSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<SetRelayOutputSettingsResponse1> SetRelayOutputSettingsAsync(SetRelayOutputSettingsRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetRelayOutputState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<SetRelayOutputStateResponse1> SetRelayOutputStateAsync(SetRelayOutputStateRequest1 request);
    }
}
