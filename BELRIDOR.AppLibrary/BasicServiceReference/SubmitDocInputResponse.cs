namespace BELRIDOR.AppLibrary.BasicServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitDocInputResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitDocInputResponse", Namespace="http://soap.example/basic", Order=0)]
        public BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputResponseBody Body;
        
        public SubmitDocInputResponse() {
        }
        
        public SubmitDocInputResponse(BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputResponseBody Body) {
            this.Body = Body;
        }
    }
}
