namespace torriVan.ServiceReference1
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Provides an IMailManagement operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IMailManagement")]
    public interface IMailManagement
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMailManagement/DoOperations", ReplyAction="http://tempuri.org/IMailManagement/DoOperationsResponse")]
        string[] DoOperations(string Operation, string Member, string SearchedText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMailManagement/DoOperations", ReplyAction="http://tempuri.org/IMailManagement/DoOperationsResponse")]
        System.Threading.Tasks.Task<string[]> DoOperationsAsync(string Operation, string Member, string SearchedText);
    }
    
    /// <summary>
    /// Provides an IMailManagementJson operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IMailManagementJson")]
    public interface IMailManagementJson
    {
        
        /// <summary>
        /// Operation <see cref="IMailManagementJson.DoOperationsInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMailManagementJson/DoOperationsInJson", ReplyAction="http://tempuri.org/IMailManagementJson/DoOperationsInJsonResponse")]
        string DoOperationsInJson(System.IO.Stream request);
        
        /// <summary>
        /// Operation <see cref="IMailManagementJson.DoOperationsInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMailManagementJson/DoOperationsInJson", ReplyAction="http://tempuri.org/IMailManagementJson/DoOperationsInJsonResponse")]
        System.Threading.Tasks.Task<string> DoOperationsInJsonAsync(System.IO.Stream request);
    }
}
