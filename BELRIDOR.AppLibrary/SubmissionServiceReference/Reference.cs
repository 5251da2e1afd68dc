namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class ImportDataResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ImportDataResult;
        
        public ImportDataResponseBody() {
        }
        
        public ImportDataResponseBody(bool ImportDataResult) {
            this.ImportDataResult = ImportDataResult;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GenerateReportRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespaces.submissions.example/submissionserver", Name="GenerateReport", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequestBody Body;
        
        public GenerateReportRequest() {
        }
        
        public GenerateReportRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PublishFileRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespaces.submissions.example/submissionserver", Name="PublishFile", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequestBody Body;
        
        public PublishFileRequest() {
        }
        
        public PublishFileRequest(BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class PublishFileResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long PublishFileResult;
        
        public PublishFileResponseBody() {
        }
        
        public PublishFileResponseBody(long PublishFileResult) {
            this.PublishFileResult = PublishFileResult;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetParticipantsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespaces.submissions.example/submissionserver", Name="SetParticipantsResponse", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsResponseBody Body;
        
        public SetParticipantsResponse() {
        }
        
        public SetParticipantsResponse(BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class EmailParticipantsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string docSetId;
        
        public EmailParticipantsRequestBody() {
        }
        
        public EmailParticipantsRequestBody(string docSetId) {
            this.docSetId = docSetId;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class EmailParticipantsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespaces.submissions.example/submissionserver", Name="EmailParticipantsResponse", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsResponseBody Body;
        
        public EmailParticipantsResponse() {
        }
        
        public EmailParticipantsResponse(BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class GetSubmitStatusRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string docSetId;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string userId;
        
        public GetSubmitStatusRequestBody() {
        }
        
        public GetSubmitStatusRequestBody(string docSetId, string userId) {
            this.docSetId = docSetId;
            this.userId = userId;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSubmitStatusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespaces.submissions.example/submissionserver", Name="GetSubmitStatusResponse", Order=0)]
        public BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusResponseBody Body;
        
        public GetSubmitStatusResponse() {
        }
        
        public GetSubmitStatusResponse(BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver")]
    public partial class GetSubmitStatusResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int GetSubmitStatusResult;
        
        public GetSubmitStatusResponseBody() {
        }
        
        public GetSubmitStatusResponseBody(int GetSubmitStatusResult) {
            this.GetSubmitStatusResult = GetSubmitStatusResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SubmissionServiceSoapClient : System.ServiceModel.ClientBase<BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap>, BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap {
        
        public SubmissionServiceSoapClient() {
        }
        
        public SubmissionServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SubmissionServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SubmissionServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SubmissionServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.HelloWorld(BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldRequest request) {
            return base.Channel.HelloWorld(request);
        }
        
        public string HelloWorld() {
            BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldRequestBody();
            BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).HelloWorld(inValue);
            return retVal.Body.HelloWorldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.TestDatabase(BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequest request) {
            return base.Channel.TestDatabase(request);
        }
        
        public string TestDatabase() {
            BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequestBody();
            BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).TestDatabase(inValue);
            return retVal.Body.TestDatabaseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.ImportData(BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequest request) {
            return base.Channel.ImportData(request);
        }
        
        public bool ImportData(string xml) {
            BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequestBody();
            inValue.Body.xml = xml;
            BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).ImportData(inValue);
            return retVal.Body.ImportDataResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.GenerateReport(BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequest request) {
            return base.Channel.GenerateReport(request);
        }
        
        public string GenerateReport(string docSetId) {
            BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequestBody();
            inValue.Body.docSetId = docSetId;
            BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).GenerateReport(inValue);
            return retVal.Body.GenerateReportResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.PublishFile(BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequest request) {
            return base.Channel.PublishFile(request);
        }
        
        public long PublishFile(string docSetId, string name, byte[] bytes) {
            BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequestBody();
            inValue.Body.docSetId = docSetId;
            inValue.Body.name = name;
            inValue.Body.bytes = bytes;
            BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).PublishFile(inValue);
            return retVal.Body.PublishFileResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.SetParticipants(BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequest request) {
            return base.Channel.SetParticipants(request);
        }
        
        public long SetParticipants(string xml) {
            BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequestBody();
            inValue.Body.xml = xml;
            BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).SetParticipants(inValue);
            return retVal.Body.SetParticipantsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.EmailParticipants(BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequest request) {
            return base.Channel.EmailParticipants(request);
        }
        
        public long EmailParticipants(string docSetId) {
            BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequestBody();
            inValue.Body.docSetId = docSetId;
            BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).EmailParticipants(inValue);
            return retVal.Body.EmailParticipantsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusResponse BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap.GetSubmitStatus(BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequest request) {
            return base.Channel.GetSubmitStatus(request);
        }
        
        public int GetSubmitStatus(string docSetId, string userId) {
            BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequest inValue = new BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequest();
            inValue.Body = new BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequestBody();
            inValue.Body.docSetId = docSetId;
            inValue.Body.userId = userId;
            BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusResponse retVal = ((BELRIDOR.AppLibrary.SubmissionServiceReference.SubmissionServiceSoap)(this)).GetSubmitStatus(inValue);
            return retVal.Body.GetSubmitStatusResult;
        }
    }
}
