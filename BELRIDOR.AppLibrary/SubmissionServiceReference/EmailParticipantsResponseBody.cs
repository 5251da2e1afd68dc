namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class EmailParticipantsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long EmailParticipantsResult;
        
        public EmailParticipantsResponseBody() {
        }
        
        public EmailParticipantsResponseBody(long EmailParticipantsResult) {
            this.EmailParticipantsResult = EmailParticipantsResult;
        }
    }
}
