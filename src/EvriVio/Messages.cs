namespace BraveRel.EvriVio
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
	public class GetLatestBuildRequestBody
	{
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string strProduct;
		
		public GetLatestBuildRequestBody()
		{
		}
		
		public GetLatestBuildRequestBody(string strProduct)
		{
			this.strProduct = strProduct;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
	public class GetLatestBuildResponseBody
	{
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string GetLatestBuildResult;
		
		public GetLatestBuildResponseBody()
		{
		}
		
		public GetLatestBuildResponseBody(string GetLatestBuildResult)
		{
			this.GetLatestBuildResult = GetLatestBuildResult;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class GetLatestBuildDateResponse
	{
		[System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestBuildDateResponse", Namespace="http://tempuri.org/", Order=0)]
		public BraveRel.EvriVio.GetLatestBuildDateResponseBody Body;
		
		public GetLatestBuildDateResponse()
		{
		}
		
		public GetLatestBuildDateResponse(BraveRel.EvriVio.GetLatestBuildDateResponseBody Body)
		{
			this.Body = Body;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
	public class GetLatestBuildDateResponseBody
	{
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string GetLatestBuildDateResult;
		
		public GetLatestBuildDateResponseBody()
		{
		}
		
		public GetLatestBuildDateResponseBody(string GetLatestBuildDateResult)
		{
			this.GetLatestBuildDateResult = GetLatestBuildDateResult;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class CheckForUpdatesRequest
	{
		[System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForUpdates", Namespace="http://tempuri.org/", Order=0)]
		public BraveRel.EvriVio.CheckForUpdatesRequestBody Body;
		
		public CheckForUpdatesRequest()
		{
		}
		
		public CheckForUpdatesRequest(BraveRel.EvriVio.CheckForUpdatesRequestBody Body)
		{
			this.Body = Body;
		}
	}
}
