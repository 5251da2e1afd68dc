namespace BELRIDOR.WebAppLibrary.SubmissionServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespaces.vendor.example/submissionserver", ConfigurationName="SubmissionServiceReference.SubmissionServiceSoap")]
    public interface SubmissionServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/HelloWorld", ReplyAction="*")]
        System.IAsyncResult BeginHelloWorld(HelloWorldRequest request, System.AsyncCallback callback, object asyncState);
        
        HelloWorldResponse EndHelloWorld(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/TestDatabase", ReplyAction="*")]
        System.IAsyncResult BeginTestDatabase(TestDatabaseRequest request, System.AsyncCallback callback, object asyncState);
        
        TestDatabaseResponse EndTestDatabase(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/ImportData", ReplyAction="*")]
        System.IAsyncResult BeginImportData(ImportDataRequest request, System.AsyncCallback callback, object asyncState);
        
        ImportDataResponse EndImportData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/GenerateReport", ReplyAction="*")]
        System.IAsyncResult BeginGenerateReport(GenerateReportRequest request, System.AsyncCallback callback, object asyncState);
        
        GenerateReportResponse EndGenerateReport(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/PublishFile", ReplyAction="*")]
        System.IAsyncResult BeginPublishFile(PublishFileRequest request, System.AsyncCallback callback, object asyncState);
        
        PublishFileResponse EndPublishFile(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/SetParticipants", ReplyAction="*")]
        System.IAsyncResult BeginSetParticipants(SetParticipantsRequest request, System.AsyncCallback callback, object asyncState);
        
        SetParticipantsResponse EndSetParticipants(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/EmailParticipants", ReplyAction="*")]
        System.IAsyncResult BeginEmailParticipants(EmailParticipantsRequest request, System.AsyncCallback callback, object asyncState);
        
        EmailParticipantsResponse EndEmailParticipants(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/submissionserver/GetSubmitStatus", ReplyAction="*")]
        System.IAsyncResult BeginGetSubmitStatus(GetSubmitStatusRequest request, System.AsyncCallback callback, object asyncState);
        
        GetSubmitStatusResponse EndGetSubmitStatus(System.IAsyncResult result);
    }
}
