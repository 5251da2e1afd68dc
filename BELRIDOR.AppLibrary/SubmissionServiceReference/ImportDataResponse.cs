namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ImportDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ImportDataResponse", Namespace="http://namespaces.submissions.example/submissionserver", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataResponseBody Body;
        
        public ImportDataResponse() {
        }
        
        public ImportDataResponse(BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataResponseBody Body) {
            this.Body = Body;
        }
    }
}
