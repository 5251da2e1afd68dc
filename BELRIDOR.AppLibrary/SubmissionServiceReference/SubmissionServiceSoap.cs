namespace BELRIDOR.AppLibrary.SubmissionServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespaces.submissions.example/submissionserver", ConfigurationName="SubmissionServiceReference.SubmissionServiceSoap")]
    public interface SubmissionServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/HelloWorld", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldResponse HelloWorld(BELRIDOR.AppLibrary.SubmissionServiceReference.HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/TestDatabase", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseResponse TestDatabase(BELRIDOR.AppLibrary.SubmissionServiceReference.TestDatabaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/ImportData", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataResponse ImportData(BELRIDOR.AppLibrary.SubmissionServiceReference.ImportDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/GenerateReport", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportResponse GenerateReport(BELRIDOR.AppLibrary.SubmissionServiceReference.GenerateReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/PublishFile", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileResponse PublishFile(BELRIDOR.AppLibrary.SubmissionServiceReference.PublishFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/SetParticipants", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsResponse SetParticipants(BELRIDOR.AppLibrary.SubmissionServiceReference.SetParticipantsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/EmailParticipants", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsResponse EmailParticipants(BELRIDOR.AppLibrary.SubmissionServiceReference.EmailParticipantsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespaces.submissions.example/submissionserver/GetSubmitStatus", ReplyAction="*")]
        BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusResponse GetSubmitStatus(BELRIDOR.AppLibrary.SubmissionServiceReference.GetSubmitStatusRequest request);
    }
}
