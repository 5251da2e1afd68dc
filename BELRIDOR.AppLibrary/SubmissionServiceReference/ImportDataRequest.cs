namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ImportDataRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ImportData", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequestBody Body;
        
        public ImportDataRequest() {
        }
        
        public ImportDataRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequestBody Body) {
            this.Body = Body;
        }
    }
}
