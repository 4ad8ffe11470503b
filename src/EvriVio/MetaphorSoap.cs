namespace BraveRel.EvriVio {
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EvriVio.MetaphorSoap")]
    public interface MetaphorSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (GetLatestBuildRequest) of message GetLatestBuildRequest does not match the default value (GetLatestBuild)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLatestBuild", ReplyAction="*")]
        GetLatestBuildResponse GetLatestBuild(GetLatestBuildRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetLatestBuildDateRequest) of message GetLatestBuildDateRequest does not match the default value (GetLatestBuildDate)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLatestBuildDate", ReplyAction="*")]
        GetLatestBuildDateResponse GetLatestBuildDate(GetLatestBuildDateRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (CheckForUpdatesRequest) of message CheckForUpdatesRequest does not match the default value (CheckForUpdates)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckForUpdates", ReplyAction="*")]
        CheckForUpdatesResponse CheckForUpdates(CheckForUpdatesRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (SendApplicationErrorRequest) of message SendApplicationErrorRequest does not match the default value (SendApplicationError)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendApplicationError", ReplyAction="*")]
        SendApplicationErrorResponse SendApplicationError(SendApplicationErrorRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (WorkRequest) of message WorkRequest does not match the default value (Work)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Work", ReplyAction="*")]
        WorkResponse Work(WorkRequest request);
    }
}
