namespace torriVan.ServiceReference1
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Provides an ISubDomainQuery operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.ISubDomainQuery")]
    public interface ISubDomainQuery
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISubDomainQuery/GetData", ReplyAction="http://tempuri.org/ISubDomainQuery/GetDataResponse")]
        Description[] GetData(string DataBaseID, string SearchedText, bool ExactTextRequired, string IncludedCollections, string DetailID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISubDomainQuery/GetData", ReplyAction="http://tempuri.org/ISubDomainQuery/GetDataResponse")]
        System.Threading.Tasks.Task<Description[]> GetDataAsync(string DataBaseID, string SearchedText, bool ExactTextRequired, string IncludedCollections, string DetailID);
    }
    
    /// <summary>
    /// Provides an ISubDomainQueryJson operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.ISubDomainQueryJson")]
    public interface ISubDomainQueryJson
    {
        
        /// <summary>
        /// Operation <see cref="ISubDomainQueryJson.GetDataInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISubDomainQueryJson/GetDataInJson", ReplyAction="http://tempuri.org/ISubDomainQueryJson/GetDataInJsonResponse")]
        string GetDataInJson(System.IO.Stream request);
        
        /// <summary>
        /// Operation <see cref="ISubDomainQueryJson.GetDataInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISubDomainQueryJson/GetDataInJson", ReplyAction="http://tempuri.org/ISubDomainQueryJson/GetDataInJsonResponse")]
        System.Threading.Tasks.Task<string> GetDataInJsonAsync(System.IO.Stream request);
    }
}
