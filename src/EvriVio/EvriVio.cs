namespace BraveRel.EvriVio
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class GetLatestBuildRequest
	{
		[System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestBuild", Namespace="http://tempuri.org/", Order=0)]
		public BraveRel.EvriVio.GetLatestBuildRequestBody Body;
		
		public GetLatestBuildRequest()
		{
		}
		
		public GetLatestBuildRequest(BraveRel.EvriVio.GetLatestBuildRequestBody Body)
		{
			this.Body = Body;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class GetLatestBuildResponse
	{
		[System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestBuildResponse", Namespace="http://tempuri.org/", Order=0)]
		public BraveRel.EvriVio.GetLatestBuildResponseBody Body;
		
		public GetLatestBuildResponse()
		{
		}
		
		public GetLatestBuildResponse(BraveRel.EvriVio.GetLatestBuildResponseBody Body)
		{
			this.Body = Body;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class GetLatestBuildDateRequest
	{
		[System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestBuildDate", Namespace="http://tempuri.org/", Order=0)]
		public BraveRel.EvriVio.GetLatestBuildDateRequestBody Body;
		
		public GetLatestBuildDateRequest()
		{
		}
		
		public GetLatestBuildDateRequest(BraveRel.EvriVio.GetLatestBuildDateRequestBody Body)
		{
			this.Body = Body;
		}
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
	public class GetLatestBuildDateRequestBody
	{
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
		public string strProduct;
		
		public GetLatestBuildDateRequestBody()
		{
		}
		
		public GetLatestBuildDateRequestBody(string strProduct)
		{
			this.strProduct = strProduct;
		}
	}
}
