namespace torriVan.ServiceReference1
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Client for the <see cref="ISendMailJson"/> contract.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SendMailJsonClient : System.ServiceModel.ClientBase<ISendMailJson>, ISendMailJson
    {
        
        public SendMailJsonClient()
        {
        }
        
        public SendMailJsonClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public SendMailJsonClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public SendMailJsonClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public SendMailJsonClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        /// <summary>
        /// Send a Mail for a Json referenced parameter object.
        /// </summary>
        public string SendMailInJson(System.IO.Stream request)
        {
            return base.Channel.SendMailInJson(request);
        }
        
        /// <summary>
        /// Send a Mail for a Json referenced parameter object.
        /// </summary>
        public System.Threading.Tasks.Task<string> SendMailInJsonAsync(System.IO.Stream request)
        {
            return base.Channel.SendMailInJsonAsync(request);
        }
    }
}
