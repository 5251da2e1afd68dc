namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestDatabaseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestDatabase", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequestBody Body;
        
        public TestDatabaseRequest() {
        }
        
        public TestDatabaseRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequestBody Body) {
            this.Body = Body;
        }
    }
}
