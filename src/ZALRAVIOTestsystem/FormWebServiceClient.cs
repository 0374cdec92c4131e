namespace BrineRel.ZALRAVIOTestsystem {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FormWebServiceClient : System.ServiceModel.ClientBase<IFormWebService>, IFormWebService {
        
        public FormWebServiceClient() {
        }
        
        public FormWebServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public FormWebServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FormWebServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FormWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetFormSchema(string inFormNamespace) {
            return base.Channel.GetFormSchema(inFormNamespace);
        }
        
        public string processForm(string inCommandXml, string inXmlFormData) {
            return base.Channel.processForm(inCommandXml, inXmlFormData);
        }
        
        public System.Collections.Generic.Dictionary<string, string> GetAllFormTemplatesForSite() {
            return base.Channel.GetAllFormTemplatesForSite();
        }
    }
}
