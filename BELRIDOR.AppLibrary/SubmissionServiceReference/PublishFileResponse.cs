namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PublishFileResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PublishFileResponse", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileResponseBody Body;
        
        public PublishFileResponse() {
        }
        
        public PublishFileResponse(BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileResponseBody Body) {
            this.Body = Body;
        }
    }
}
