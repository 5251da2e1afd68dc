namespace BELRIDOR.WebAppLibrary.BasicServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespaces.vendor.example/basic", ConfigurationName="BasicServiceReference.BasicWebServiceSoap")]
    public interface BasicWebServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/basic/HelloWorld", ReplyAction="*")]
        System.IAsyncResult BeginHelloWorld(HelloWorldRequest request, System.AsyncCallback callback, object asyncState);
        
        HelloWorldResponse EndHelloWorld(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://namespaces.vendor.example/basic/SubmitDocInput", ReplyAction="*")]
        System.IAsyncResult BeginSubmitDocInput(SubmitDocInputRequest request, System.AsyncCallback callback, object asyncState);
        
        SubmitDocInputResponse EndSubmitDocInput(System.IAsyncResult result);
    }
}
