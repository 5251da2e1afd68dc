namespace BELRIDOR.AppLibrary.BasicServiceReference {
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://soap.example/basic")]
    public class SubmitDocInputRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string xml;
        
        public SubmitDocInputRequestBody() {
        }
        
        public SubmitDocInputRequestBody(string xml) {
            this.xml = xml;
        }
    }
}
