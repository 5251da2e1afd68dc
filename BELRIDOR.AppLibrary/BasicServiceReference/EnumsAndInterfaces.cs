using System.CodeDom.Compiler;
using System.Diagnostics.Contracts;
using System.ServiceModel;
using System.Xml.Serialization;

namespace BELRIDOR.AppLibrary.BasicServiceReference
{
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(Namespace = "http://namespaces.example/basic", ConfigurationName = "BasicServiceReference.BasicWebServiceSoap")]
  public interface BasicWebServiceSoap
  {
    [System.ServiceModel.OperationContractAttribute(Action = "http://namespaces.example/basic/HelloWorld", ReplyAction = "*")]
    HelloWorldResponse HelloWorld(HelloWorldRequest request);

    [System.ServiceModel.OperationContractAttribute(Action = "http://namespaces.example/basic/SubmitDocInput", ReplyAction = "*")]
    SubmitDocInputResponse SubmitDocInput(SubmitDocInputRequest request);

    [System.ServiceModel.OperationContractAttribute(Action = "http://namespaces.example/basic/SubmitErrorReport", ReplyAction = "*")]
    SubmitErrorReportResponse SubmitErrorReport(SubmitErrorReportRequest request);
  }
}
