namespace BELRIDOR.AppLibrary.BasicServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class HelloWorldRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorld", Namespace="http://soap.example/basic", Order=0)]
        public BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldRequestBody Body;
        
        public HelloWorldRequest() {
        }
        
        public HelloWorldRequest(BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldRequestBody Body) {
            this.Body = Body;
        }
    }
}
