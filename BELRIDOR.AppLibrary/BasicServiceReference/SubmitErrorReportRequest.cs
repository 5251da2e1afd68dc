namespace BELRIDOR.AppLibrary.BasicServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitErrorReportRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitErrorReport", Namespace="http://soap.example/basic", Order=0)]
        public BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportRequestBody Body;
        
        public SubmitErrorReportRequest() {
        }
        
        public SubmitErrorReportRequest(BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportRequestBody Body) {
            this.Body = Body;
        }
    }
}
