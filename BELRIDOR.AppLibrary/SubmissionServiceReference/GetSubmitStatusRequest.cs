namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSubmitStatusRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSubmitStatus", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequestBody Body;
        
        public GetSubmitStatusRequest() {
        }
        
        public GetSubmitStatusRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequestBody Body) {
            this.Body = Body;
        }
    }
}
