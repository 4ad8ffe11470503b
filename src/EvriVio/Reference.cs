namespace BraveRel.EvriVio {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CheckForUpdatesRequestBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strProductVersion;
        
        public CheckForUpdatesRequestBody() {
        }
        
        public CheckForUpdatesRequestBody(string strProductVersion) {
            this.strProductVersion = strProductVersion;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CheckForUpdatesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdatesResponse", Namespace="http://tempuri.org/", Order=0)]
        public BraveRel.EvriVio.CheckForUpdatesResponseBody Body;
        
        public CheckForUpdatesResponse() {
        }
        
        public CheckForUpdatesResponse(BraveRel.EvriVio.CheckForUpdatesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CheckForUpdatesResponseBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string CheckForUpdatesResult;
        
        public CheckForUpdatesResponseBody() {
        }
        
        public CheckForUpdatesResponseBody(string CheckForUpdatesResult) {
            this.CheckForUpdatesResult = CheckForUpdatesResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SendApplicationErrorRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendApplicationError", Namespace="http://tempuri.org/", Order=0)]
        public BraveRel.EvriVio.SendApplicationErrorRequestBody Body;
        
        public SendApplicationErrorRequest() {
        }
        
        public SendApplicationErrorRequest(BraveRel.EvriVio.SendApplicationErrorRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SendApplicationErrorRequestBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strApp;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strErrorData;
        
        public SendApplicationErrorRequestBody() {
        }
        
        public SendApplicationErrorRequestBody(string strApp, string strErrorData) {
            this.strApp = strApp;
            this.strErrorData = strErrorData;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SendApplicationErrorResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendApplicationErrorResponse", Namespace="http://tempuri.org/", Order=0)]
        public BraveRel.EvriVio.SendApplicationErrorResponseBody Body;
        
        public SendApplicationErrorResponse() {
        }
        
        public SendApplicationErrorResponse(BraveRel.EvriVio.SendApplicationErrorResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SendApplicationErrorResponseBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string SendApplicationErrorResult;
        
        public SendApplicationErrorResponseBody() {
        }
        
        public SendApplicationErrorResponseBody(string SendApplicationErrorResult) {
            this.SendApplicationErrorResult = SendApplicationErrorResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class WorkRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Work", Namespace="http://tempuri.org/", Order=0)]
        public BraveRel.EvriVio.WorkRequestBody Body;
        
        public WorkRequest() {
        }
        
        public WorkRequest(BraveRel.EvriVio.WorkRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class WorkRequestBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strFood;
        
        public WorkRequestBody() {
        }
        
        public WorkRequestBody(string strFood) {
            this.strFood = strFood;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class WorkResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="WorkResponse", Namespace="http://tempuri.org/", Order=0)]
        public BraveRel.EvriVio.WorkResponseBody Body;
        
        public WorkResponse() {
        }
        
        public WorkResponse(BraveRel.EvriVio.WorkResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class WorkResponseBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string WorkResult;
        
        public WorkResponseBody() {
        }
        
        public WorkResponseBody(string WorkResult) {
            this.WorkResult = WorkResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MetaphorSoapClient : System.ServiceModel.ClientBase<BraveRel.EvriVio.MetaphorSoap>, BraveRel.EvriVio.MetaphorSoap {
        public MetaphorSoapClient() {
        }
        
        public MetaphorSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MetaphorSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MetaphorSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MetaphorSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BraveRel.EvriVio.GetLatestBuildResponse BraveRel.EvriVio.MetaphorSoap.GetLatestBuild(BraveRel.EvriVio.GetLatestBuildRequest request) {
            return base.Channel.GetLatestBuild(request);
        }
        
        public string GetLatestBuild(string strProduct) {
            BraveRel.EvriVio.GetLatestBuildRequest inValue = new BraveRel.EvriVio.GetLatestBuildRequest();
            inValue.Body = new BraveRel.EvriVio.GetLatestBuildRequestBody();
            inValue.Body.strProduct = strProduct;
            BraveRel.EvriVio.GetLatestBuildResponse retVal = ((BraveRel.EvriVio.MetaphorSoap)(this)).GetLatestBuild(inValue);
            return retVal.Body.GetLatestBuildResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BraveRel.EvriVio.GetLatestBuildDateResponse BraveRel.EvriVio.MetaphorSoap.GetLatestBuildDate(BraveRel.EvriVio.GetLatestBuildDateRequest request) {
            return base.Channel.GetLatestBuildDate(request);
        }
        
        public string GetLatestBuildDate(string strProduct) {
            BraveRel.EvriVio.GetLatestBuildDateRequest inValue = new BraveRel.EvriVio.GetLatestBuildDateRequest();
            inValue.Body = new BraveRel.EvriVio.GetLatestBuildDateRequestBody();
            inValue.Body.strProduct = strProduct;
            BraveRel.EvriVio.GetLatestBuildDateResponse retVal = ((BraveRel.EvriVio.MetaphorSoap)(this)).GetLatestBuildDate(inValue);
            return retVal.Body.GetLatestBuildDateResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BraveRel.EvriVio.CheckForUpdatesResponse BraveRel.EvriVio.MetaphorSoap.CheckForUpdates(BraveRel.EvriVio.CheckForUpdatesRequest request) {
            return base.Channel.CheckForUpdates(request);
        }
        
        public string CheckForUpdates(string strProductVersion) {
            BraveRel.EvriVio.CheckForUpdatesRequest inValue = new BraveRel.EvriVio.CheckForUpdatesRequest();
            inValue.Body = new BraveRel.EvriVio.CheckForUpdatesRequestBody();
            inValue.Body.strProductVersion = strProductVersion;
            BraveRel.EvriVio.CheckForUpdatesResponse retVal = ((BraveRel.EvriVio.MetaphorSoap)(this)).CheckForUpdates(inValue);
            return retVal.Body.CheckForUpdatesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BraveRel.EvriVio.SendApplicationErrorResponse BraveRel.EvriVio.MetaphorSoap.SendApplicationError(BraveRel.EvriVio.SendApplicationErrorRequest request) {
            return base.Channel.SendApplicationError(request);
        }
        
        public string SendApplicationError(string strApp, string strErrorData) {
            BraveRel.EvriVio.SendApplicationErrorRequest inValue = new BraveRel.EvriVio.SendApplicationErrorRequest();
            inValue.Body = new BraveRel.EvriVio.SendApplicationErrorRequestBody();
            inValue.Body.strApp = strApp;
            inValue.Body.strErrorData = strErrorData;
            BraveRel.EvriVio.SendApplicationErrorResponse retVal = ((BraveRel.EvriVio.MetaphorSoap)(this)).SendApplicationError(inValue);
            return retVal.Body.SendApplicationErrorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BraveRel.EvriVio.WorkResponse BraveRel.EvriVio.MetaphorSoap.Work(BraveRel.EvriVio.WorkRequest request) {
            return base.Channel.Work(request);
        }
        
        public string Work(string strFood) {
            BraveRel.EvriVio.WorkRequest inValue = new BraveRel.EvriVio.WorkRequest();
            inValue.Body = new BraveRel.EvriVio.WorkRequestBody();
            inValue.Body.strFood = strFood;
            BraveRel.EvriVio.WorkResponse retVal = ((BraveRel.EvriVio.MetaphorSoap)(this)).Work(inValue);
            return retVal.Body.WorkResult;
        }
    }
}
