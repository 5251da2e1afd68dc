namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class SetParticipantsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string xml;
        
        public SetParticipantsRequestBody() {
        }
        
        public SetParticipantsRequestBody(string xml) {
            this.xml = xml;
        }
    }
}
