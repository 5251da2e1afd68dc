namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class EmailParticipantsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="EmailParticipants", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequestBody Body;
        
        public EmailParticipantsRequest() {
        }
        
        public EmailParticipantsRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequestBody Body) {
            this.Body = Body;
        }
    }
}
