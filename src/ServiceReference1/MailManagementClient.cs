namespace torriVan.ServiceReference1
{
    /// <summary>
    /// Client for the <see cref="IMailManagement"/> contract.
    /// </summary>
    public class MailManagementClient : System.ServiceModel.ClientBase<IMailManagement>, IMailManagement
    {
        
        public MailManagementClient()
        {
        }
        
        public string[] DoOperations(string Operation, string Member, string SearchedText)
        {
            return base.Channel.DoOperations(Operation, Member, SearchedText);
        }
        
        public System.Threading.Tasks.Task<string[]> DoOperationsAsync(string Operation, string Member, string SearchedText)
        {
            return base.Channel.DoOperationsAsync(Operation, Member, SearchedText);
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Description", Namespace="http://schemas.datacontract.org/2004/07/")]
    public class Description
    {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Reference", Namespace="http://schemas.datacontract.org/2004/07/")]
    public class Reference
    {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="MailSendingParameters", Namespace="http://schemas.datacontract.org/2004/07/")]
    public class MailSendingParameters
    {
    }
}
