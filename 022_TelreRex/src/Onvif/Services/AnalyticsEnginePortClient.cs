using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Onvif.Services {
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public partial class AnalyticsEnginePortClient : System.ServiceModel.ClientBase<AnalyticsEnginePort>, AnalyticsEnginePort {
    
    public AnalyticsEnginePortClient() {
    }
    
    public AnalyticsEnginePortClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public AnalyticsEnginePortClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public AnalyticsEnginePortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public AnalyticsEnginePortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public GetServiceCapabilitiesResponse6 GetServiceCapabilities(GetServiceCapabilitiesRequest6 request) {
        return base.Channel.GetServiceCapabilities(request);
    }
    
    public System.Threading.Tasks.Task<GetServiceCapabilitiesResponse6> GetServiceCapabilitiesAsync(GetServiceCapabilitiesRequest6 request) {
        return base.Channel.GetServiceCapabilitiesAsync(request);
    }
    
    public GetSupportedAnalyticsModulesResponse GetSupportedAnalyticsModules(GetSupportedAnalyticsModulesRequest request) {
        return base.Channel.GetSupportedAnalyticsModules(request);
    }
    
    public System.Threading.Tasks.Task<GetSupportedAnalyticsModulesResponse> GetSupportedAnalyticsModulesAsync(GetSupportedAnalyticsModulesRequest request) {
        return base.Channel.GetSupportedAnalyticsModulesAsync(request);
    }
    
    public GetAnalyticsModuleOptionsResponse GetAnalyticsModuleOptions(GetAnalyticsModuleOptionsRequest request) {
        return base.Channel.GetAnalyticsModuleOptions(request);
    }
    
    public System.Threading.Tasks.Task<GetAnalyticsModuleOptionsResponse> GetAnalyticsModuleOptionsAsync(GetAnalyticsModuleOptionsRequest request) {
        return base.Channel.GetAnalyticsModuleOptionsAsync(request);
    }
    
    public CreateAnalyticsModulesResponse CreateAnalyticsModules(CreateAnalyticsModulesRequest request) {
        return base.Channel.CreateAnalyticsModules(request);
    }
    
    public System.Threading.Tasks.Task<CreateAnalyticsModulesResponse> CreateAnalyticsModulesAsync(CreateAnalyticsModulesRequest request) {
        return base.Channel.CreateAnalyticsModulesAsync(request);
    }
    
    public DeleteAnalyticsModulesResponse DeleteAnalyticsModules(DeleteAnalyticsModulesRequest request) {
        return base.Channel.DeleteAnalyticsModules(request);
    }
    
    public System.Threading.Tasks.Task<DeleteAnalyticsModulesResponse> DeleteAnalyticsModulesAsync(DeleteAnalyticsModulesRequest request) {
        return base.Channel.DeleteAnalyticsModulesAsync(request);
    }
    
    public GetAnalyticsModulesResponse GetAnalyticsModules(GetAnalyticsModulesRequest request) {
        return base.Channel.GetAnalyticsModules(request);
    }
    
    public System.Threading.Tasks.Task<GetAnalyticsModulesResponse> GetAnalyticsModulesAsync(GetAnalyticsModulesRequest request) {
        return base.Channel.GetAnalyticsModulesAsync(request);
    }
    
    public ModifyAnalyticsModulesResponse ModifyAnalyticsModules(ModifyAnalyticsModulesRequest request) {
        return base.Channel.ModifyAnalyticsModules(request);
    }
    
    public System.Threading.Tasks.Task<ModifyAnalyticsModulesResponse> ModifyAnalyticsModulesAsync(ModifyAnalyticsModulesRequest request) {
        return base.Channel.ModifyAnalyticsModulesAsync(request);
    }
}
}
