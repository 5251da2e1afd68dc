namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetParticipantsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetParticipants", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequestBody Body;
        
        public SetParticipantsRequest() {
        }
        
        public SetParticipantsRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequestBody Body) {
            this.Body = Body;
        }
    }
}
