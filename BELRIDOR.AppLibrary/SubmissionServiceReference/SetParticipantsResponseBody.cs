namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class SetParticipantsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long SetParticipantsResult;
        
        public SetParticipantsResponseBody() {
        }
        
        public SetParticipantsResponseBody(long SetParticipantsResult) {
            this.SetParticipantsResult = SetParticipantsResult;
        }
    }
}
