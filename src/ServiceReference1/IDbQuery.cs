namespace torriVan.ServiceReference1
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Provides an IDbQuery operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IDbQuery")]
    public interface IDbQuery
    {
        
        /// <summary>
        /// Get the text descriptions for a detail id.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbQuery/GetDescriptions", ReplyAction="http://tempuri.org/IDbQuery/GetDescriptionsResponse")]
        Description[] GetDescriptions(string DataBaseID, string SearchedText, bool ExactTextRequired, string IncludedCollections, string DetailID);
        
        /// <summary>
        /// Get the text descriptions for a detail id.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbQuery/GetDescriptions", ReplyAction="http://tempuri.org/IDbQuery/GetDescriptionsResponse")]
        System.Threading.Tasks.Task<Description[]> GetDescriptionsAsync(string DataBaseID, string SearchedText, bool ExactTextRequired, string IncludedCollections, string DetailID);
    }
    
    /// <summary>
    /// Provides an IDbQueryJson operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IDbQueryJson")]
    public interface IDbQueryJson
    {
        
        /// <summary>
        /// Operation <see cref="IDbQueryJson.GetDescriptionsInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbQueryJson/GetDescriptionsInJson", ReplyAction="http://tempuri.org/IDbQueryJson/GetDescriptionsInJsonResponse")]
        string GetDescriptionsInJson(System.IO.Stream request);
        
        /// <summary>
        /// Operation <see cref="IDbQueryJson.GetDescriptionsInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbQueryJson/GetDescriptionsInJson", ReplyAction="http://tempuri.org/IDbQueryJson/GetDescriptionsInJsonResponse")]
        System.Threading.Tasks.Task<string> GetDescriptionsInJsonAsync(System.IO.Stream request);
    }
}
