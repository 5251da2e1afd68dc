namespace BELRIDOR.AppLibrary.BasicServiceReference {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class HelloWorldRequestBody {
        
        public HelloWorldRequestBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitDocInputRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitDocInput", Namespace="http://soap.example/basic", Order=0)]
        public BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputRequestBody Body;
        
        public SubmitDocInputRequest() {
        }
        
        public SubmitDocInputRequest(BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://soap.example/basic")]
    public class SubmitDocInputResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string SubmitDocInputResult;
        
        public SubmitDocInputResponseBody() {
        }
        
        public SubmitDocInputResponseBody(string SubmitDocInputResult) {
            this.SubmitDocInputResult = SubmitDocInputResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitErrorReportResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubmitErrorReportResponse", Namespace="http://soap.example/basic", Order=0)]
        public BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportResponseBody Body;
        
        public SubmitErrorReportResponse() {
        }
        
        public SubmitErrorReportResponse(BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class BasicWebServiceSoapClient : System.ServiceModel.ClientBase<BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap>, BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap {
        
        public BasicWebServiceSoapClient() {
        }
        
        public BasicWebServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public BasicWebServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BasicWebServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BasicWebServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldResponse BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap.HelloWorld(BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldRequest request) {
            return base.Channel.HelloWorld(request);
        }
        
        public string HelloWorld() {
            BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldRequest inValue = new BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldRequest();
            inValue.Body = new BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldRequestBody();
            BELRIDOR.AppLibrary.BasicServiceReference.HelloWorldResponse retVal = ((BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap)(this)).HelloWorld(inValue);
            return retVal.Body.HelloWorldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputResponse BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap.SubmitDocInput(BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputRequest request) {
            return base.Channel.SubmitDocInput(request);
        }
        
        public string SubmitDocInput(string xml) {
            BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputRequest inValue = new BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputRequest();
            inValue.Body = new BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputRequestBody();
            inValue.Body.xml = xml;
            BELRIDOR.AppLibrary.BasicServiceReference.SubmitDocInputResponse retVal = ((BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap)(this)).SubmitDocInput(inValue);
            return retVal.Body.SubmitDocInputResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportResponse BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap.SubmitErrorReport(BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportRequest request) {
            return base.Channel.SubmitErrorReport(request);
        }
        
        public string SubmitErrorReport(string type, string regroot, string build, string xml) {
            BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportRequest inValue = new BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportRequest();
            inValue.Body = new BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportRequestBody();
            inValue.Body.type = type;
            inValue.Body.regroot = regroot;
            inValue.Body.build = build;
            inValue.Body.xml = xml;
            BELRIDOR.AppLibrary.BasicServiceReference.SubmitErrorReportResponse retVal = ((BELRIDOR.AppLibrary.BasicServiceReference.BasicWebServiceSoap)(this)).SubmitErrorReport(inValue);
            return retVal.Body.SubmitErrorReportResult;
        }
    }
}
