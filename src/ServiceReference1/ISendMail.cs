namespace torriVan.ServiceReference1
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Send a Mail for a referenced parameter object.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.ISendMail")]
    public interface ISendMail
    {
        
        /// <summary>
        /// Send a Mail for a referenced parameter object.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISendMail/SendMail", ReplyAction="http://tempuri.org/ISendMail/SendMailResponse")]
        bool SendMail(MailSendingParameters parameters);
        
        /// <summary>
        /// Send a Mail for a referenced parameter object.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISendMail/SendMail", ReplyAction="http://tempuri.org/ISendMail/SendMailResponse")]
        System.Threading.Tasks.Task<bool> SendMailAsync(MailSendingParameters parameters);
    }
    
    /// <summary>
    /// Send a Mail for a Json referenced parameter object.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.ISendMailJson")]
    public interface ISendMailJson
    {
        
        /// <summary>
        /// Send a Mail for a Json referenced parameter object.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISendMailJson/SendMailInJson", ReplyAction="http://tempuri.org/ISendMailJson/SendMailInJsonResponse")]
        string SendMailInJson(System.IO.Stream request);
        
        /// <summary>
        /// Send a Mail for a Json referenced parameter object.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISendMailJson/SendMailInJson", ReplyAction="http://tempuri.org/ISendMailJson/SendMailInJsonResponse")]
        System.Threading.Tasks.Task<string> SendMailInJsonAsync(System.IO.Stream request);
    }
}
