namespace NssAlexaStateHandler.AlexaStateService {
    using Alexa.Extensions;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AlexaStateService.IAlexaStateServiceContract")]
    public interface IAlexaStateServiceContract {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAlexaStateServiceContract/SetAlexaState", ReplyAction="http://tempuri.org/IAlexaStateServiceContract/SetAlexaStateResponse")]
        void SetAlexaState(Alexa.Extensions.AlexaState newState);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAlexaStateServiceContract/SetAlexaState", ReplyAction="http://tempuri.org/IAlexaStateServiceContract/SetAlexaStateResponse")]
        System.Threading.Tasks.Task SetAlexaStateAsync(Alexa.Extensions.AlexaState newState);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAlexaStateServiceContract/CheckConnectionHealth", ReplyAction="http://tempuri.org/IAlexaStateServiceContract/CheckConnectionHealthResponse")]
        bool CheckConnectionHealth();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAlexaStateServiceContract/CheckConnectionHealth", ReplyAction="http://tempuri.org/IAlexaStateServiceContract/CheckConnectionHealthResponse")]
        System.Threading.Tasks.Task<bool> CheckConnectionHealthAsync();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AlexaStateServiceContractClient : System.ServiceModel.ClientBase<IAlexaStateServiceContract>, IAlexaStateServiceContract {
        
        public AlexaStateServiceContractClient() {
        }
        
        public AlexaStateServiceContractClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AlexaStateServiceContractClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AlexaStateServiceContractClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AlexaStateServiceContractClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SetAlexaState(Alexa.Extensions.AlexaState newState) {
            base.Channel.SetAlexaState(newState);
        }
        
        public System.Threading.Tasks.Task SetAlexaStateAsync(Alexa.Extensions.AlexaState newState) {
            return base.Channel.SetAlexaStateAsync(newState);
        }
        
        public bool CheckConnectionHealth() {
            return base.Channel.CheckConnectionHealth();
        }
        
        public System.Threading.Tasks.Task<bool> CheckConnectionHealthAsync() {
            return base.Channel.CheckConnectionHealthAsync();
        }
    }
}
