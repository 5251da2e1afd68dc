namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestDatabaseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestDatabaseResponse", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseResponseBody Body;
        
        public TestDatabaseResponse() {
        }
        
        public TestDatabaseResponse(BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseResponseBody Body) {
            this.Body = Body;
        }
    }
}
