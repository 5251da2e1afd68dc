namespace BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://analyticsserver.example", ConfigurationName="AnalyticsServerReference.AnalyticsServiceSoap")]
    public interface AnalyticsServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/HelloWorld", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.HelloWorldResponse HelloWorld(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/TestDatabase", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.TestDatabaseResponse TestDatabase(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.TestDatabaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/BeginCreateAccount", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.BeginCreateAccountResponse BeginCreateAccount(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.BeginCreateAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/ConfirmAccount", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.ConfirmAccountResponse ConfirmAccount(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.ConfirmAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/IsAccountConfirmed", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.IsAccountConfirmedResponse IsAccountConfirmed(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.IsAccountConfirmedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/SendPassword", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.SendPasswordResponse SendPassword(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.SendPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/ChangePassword", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.ChangePasswordResponse ChangePassword(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.ChangePasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/Logon", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.LogonResponse Logon(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.LogonRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/Logout", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.LogoutResponse Logout(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.LogoutRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/PublishReportDefinition", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.PublishReportDefinitionResponse PublishReportDefinition(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.PublishReportDefinitionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/UploadRequest", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.UploadRequestResponse UploadRequest(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.UploadRequestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/PublishReport", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.PublishReportResponse PublishReport(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.PublishReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/DownloadRequests", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.DownloadRequestsResponse DownloadRequests(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.DownloadRequestsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/GenerateReport", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.GenerateReportResponse GenerateReport(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.GenerateReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/GetBankStatement", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.GetBankStatementResponse GetBankStatement(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.GetBankStatementRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/GetAccountData", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.GetAccountDataResponse GetAccountData(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.GetAccountDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/CheckValidBanknote", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.CheckValidBanknoteResponse CheckValidBanknote(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.CheckValidBanknoteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/Deposit", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.DepositResponse Deposit(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.DepositRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://analyticsserver.example/ReportUsage", ReplyAction="*")]
        BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.ReportUsageResponse ReportUsage(BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference.ReportUsageRequest request);
    }
}
