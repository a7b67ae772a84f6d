namespace torriVan.ServiceReference1
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Provides an IDbList operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IDbList")]
    public interface IDbList
    {
        
        /// <summary>
        /// Get the references of a zone mixed of different data collections.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbList/GetReferences", ReplyAction="http://tempuri.org/IDbList/GetReferencesResponse")]
        Reference[] GetReferences(string SearchedZone, string IncludedCollections);
        
        /// <summary>
        /// Get the references of a zone mixed of different data collections.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbList/GetReferences", ReplyAction="http://tempuri.org/IDbList/GetReferencesResponse")]
        System.Threading.Tasks.Task<Reference[]> GetReferencesAsync(string SearchedZone, string IncludedCollections);
    }
    
    /// <summary>
    /// Provides an IDbListJson operation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IDbListJson")]
    public interface IDbListJson
    {
        
        /// <summary>
        /// Operation <see cref="IDbListJson.GetReferencesInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbListJson/GetReferencesInJson", ReplyAction="http://tempuri.org/IDbListJson/GetReferencesInJsonResponse")]
        string GetReferencesInJson(System.IO.Stream request);
        
        /// <summary>
        /// Operation <see cref="IDbListJson.GetReferencesInJson"/>. Json receives, Json returns
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDbListJson/GetReferencesInJson", ReplyAction="http://tempuri.org/IDbListJson/GetReferencesInJsonResponse")]
        System.Threading.Tasks.Task<string> GetReferencesInJsonAsync(System.IO.Stream request);
    }
}
