// The request and response messages of the AnalyticsServiceSoap contract (Reference.cs), which the
// service reference's Reference.cs names but does not hold; in the form svcutil gives an ASMX
// service's messages (unwrapped message contracts around a data-contract body).
namespace BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference {
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HelloWorldRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorld", Namespace="http://analyticsserver.example", Order=0)]
        public HelloWorldRequestBody Body;
        
        /// <summary>
        /// This constructor leaves Body null, so Body has to be assigned before the request is
        /// sent.
        /// </summary>
        public HelloWorldRequest() {
        }
        
        /// <summary>
        /// The parameter has the same name as the field, so `this.Body` is what points the
        /// assignment at the field. Without it, the parameter would be assigned to itself and the
        /// field would stay null.
        /// </summary>
        public HelloWorldRequest(HelloWorldRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class HelloWorldRequestBody {
        
        /// <summary>
        /// This body has no data members, so the request goes out as an empty HelloWorld element in
        /// the service namespace. The operation takes no arguments.
        /// </summary>
        public HelloWorldRequestBody() {
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HelloWorldResponse {
        
        /// <summary>
        /// A reply is read by matching a body element named HelloWorldResponse in this namespace.
        /// That element becomes Body, so a reply whose element has a different name or namespace
        /// does not fill this field.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorldResponse", Namespace="http://analyticsserver.example", Order=0)]
        public HelloWorldResponseBody Body;
        
        /// <summary>
        /// The deserializer fills Body from the reply, so code that builds this message itself
        /// starts with Body null.
        /// </summary>
        public HelloWorldResponse() {
        }
        
        /// <summary>
        /// Wraps an already built body, for example `new HelloWorldResponse(new
        /// HelloWorldResponseBody("hi"))`.
        /// </summary>
        public HelloWorldResponse(HelloWorldResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class HelloWorldResponseBody {
        
        /// <summary>
        /// EmitDefaultValue=false means a null string is left out of the XML entirely. When
        /// reading, a missing element leaves the field null. An empty string is not the default
        /// value, so it is still written as an empty element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string HelloWorldResult;
        
        /// <summary>
        /// This constructor leaves HelloWorldResult null, which serializes to a body element with
        /// no child.
        /// </summary>
        public HelloWorldResponseBody() {
        }
        
        /// <summary>
        /// Stores the reply text, for example "hi". Passing null gives a body with no
        /// HelloWorldResult element.
        /// </summary>
        public HelloWorldResponseBody(string HelloWorldResult) {
            this.HelloWorldResult = HelloWorldResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestDatabaseRequest {
        
        /// <summary>
        /// Same unwrapped layout as HelloWorld: the whole SOAP body is one element named
        /// TestDatabase in the service namespace.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestDatabase", Namespace="http://analyticsserver.example", Order=0)]
        public TestDatabaseRequestBody Body;
        
        /// <summary>
        /// Body stays null until it is assigned.
        /// </summary>
        public TestDatabaseRequest() {
        }
        
        /// <summary>
        /// `this.` separates the Body field from the parameter of the same name.
        /// </summary>
        public TestDatabaseRequest(TestDatabaseRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class TestDatabaseRequestBody {
        
        /// <summary>
        /// No members, so the call sends an empty TestDatabase element. The service acts on the
        /// call alone.
        /// </summary>
        public TestDatabaseRequestBody() {
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class TestDatabaseResponse {
        
        /// <summary>
        /// The reply body element is named TestDatabaseResponse. A reply element with another name
        /// or namespace is not matched to Body.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestDatabaseResponse", Namespace="http://analyticsserver.example", Order=0)]
        public TestDatabaseResponseBody Body;
        
        public TestDatabaseResponse() {
        }
        
        /// <summary>
        /// Pairs a ready-made TestDatabaseResponseBody with the message.
        /// </summary>
        public TestDatabaseResponse(TestDatabaseResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class TestDatabaseResponseBody {
        
        /// <summary>
        /// Holds the server's answer text. Because EmitDefaultValue=false, a null answer is not
        /// written, and an absent element reads back as null rather than "".
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string TestDatabaseResult;
        
        public TestDatabaseResponseBody() {
        }
        
        public TestDatabaseResponseBody(string TestDatabaseResult) {
            // Passing "" still writes an empty TestDatabaseResult element. Only null omits it.
            this.TestDatabaseResult = TestDatabaseResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class BeginCreateAccountRequest {
        
        /// <summary>
        /// The whole body is a BeginCreateAccount element. Its children come from
        /// BeginCreateAccountRequestBody in the Order given there.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="BeginCreateAccount", Namespace="http://analyticsserver.example", Order=0)]
        public BeginCreateAccountRequestBody Body;
        
        /// <summary>
        /// Body stays null until it is set.
        /// </summary>
        public BeginCreateAccountRequest() {
        }
        
        /// <summary>
        /// Assigns the field, not the same-named parameter.
        /// </summary>
        public BeginCreateAccountRequest(BeginCreateAccountRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class BeginCreateAccountRequestBody {
        
        /// <summary>
        /// Order values 0, 1 and 2 fix the element sequence as userName, password, referrer.
        /// DataContractSerializer writes them in that order and expects that order when reading, so
        /// changing an Order value changes the wire format.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string userName;
        
        /// <summary>
        /// Second child element. A null password is left out instead of being sent as an empty
        /// element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        /// <summary>
        /// Third child element. A null referrer is left out, so the request then carries only
        /// userName and password.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string referrer;
        
        /// <summary>
        /// All three strings start as null, so a body built with this constructor and left
        /// unchanged serializes to an empty BeginCreateAccount element.
        /// </summary>
        public BeginCreateAccountRequestBody() {
        }
        
        /// <summary>
        /// The arguments follow the same order as the Order values. All three are strings, so
        /// swapping two arguments compiles but sends each value under the wrong element name.
        /// </summary>
        public BeginCreateAccountRequestBody(string userName, string password, string referrer) {
            this.userName = userName;
            this.password = password;
            this.referrer = referrer;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class BeginCreateAccountResponse {
        
        /// <summary>
        /// The reply body is a BeginCreateAccountResponse element in the service namespace.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="BeginCreateAccountResponse", Namespace="http://analyticsserver.example", Order=0)]
        public BeginCreateAccountResponseBody Body;
        
        public BeginCreateAccountResponse() {
        }
        
        /// <summary>
        /// Used when a response message is built in code rather than read from the wire.
        /// </summary>
        public BeginCreateAccountResponse(BeginCreateAccountResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class BeginCreateAccountResponseBody {
        
        /// <summary>
        /// String result with EmitDefaultValue=false: null is not written and reads back as null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string BeginCreateAccountResult;
        
        public BeginCreateAccountResponseBody() {
        }
        
        /// <summary>
        /// Stores the string the server returns for the account request.
        /// </summary>
        public BeginCreateAccountResponseBody(string BeginCreateAccountResult) {
            this.BeginCreateAccountResult = BeginCreateAccountResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConfirmAccountRequest {
        
        /// <summary>
        /// The whole body is a ConfirmAccount element carrying one cookie child.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConfirmAccount", Namespace="http://analyticsserver.example", Order=0)]
        public ConfirmAccountRequestBody Body;
        
        public ConfirmAccountRequest() {
        }
        
        /// <summary>
        /// `this.Body` targets the field; the parameter shares its name.
        /// </summary>
        public ConfirmAccountRequest(ConfirmAccountRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class ConfirmAccountRequestBody {
        
        /// <summary>
        /// The only argument. A null cookie is omitted, which leaves the ConfirmAccount element
        /// empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string cookie;
        
        public ConfirmAccountRequestBody() {
        }
        
        /// <summary>
        /// Sets the cookie that the request carries.
        /// </summary>
        public ConfirmAccountRequestBody(string cookie) {
            this.cookie = cookie;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConfirmAccountResponse {
        
        /// <summary>
        /// Reply element ConfirmAccountResponse. Matching it by name and namespace is what fills
        /// Body.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConfirmAccountResponse", Namespace="http://analyticsserver.example", Order=0)]
        public ConfirmAccountResponseBody Body;
        
        public ConfirmAccountResponse() {
        }
        
        public ConfirmAccountResponse(ConfirmAccountResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class ConfirmAccountResponseBody {
        
        /// <summary>
        /// There is no EmitDefaultValue=false here, so false is written as an explicit element just
        /// like true. On reading, an absent element leaves the field at its default of false, so a
        /// missing element and a real false look the same.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ConfirmAccountResult;
        
        public ConfirmAccountResponseBody() {
        }
        
        /// <summary>
        /// Example: `new ConfirmAccountResponseBody(true)` serializes ConfirmAccountResult as true.
        /// </summary>
        public ConfirmAccountResponseBody(bool ConfirmAccountResult) {
            this.ConfirmAccountResult = ConfirmAccountResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class IsAccountConfirmedRequest {
        
        /// <summary>
        /// The whole body is an IsAccountConfirmed element. It uses the same cookie-only shape as
        /// ConfirmAccount but a different element name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="IsAccountConfirmed", Namespace="http://analyticsserver.example", Order=0)]
        public IsAccountConfirmedRequestBody Body;
        
        public IsAccountConfirmedRequest() {
        }
        
        /// <summary>
        /// Assigns the Body field rather than the parameter of the same name.
        /// </summary>
        public IsAccountConfirmedRequest(IsAccountConfirmedRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class IsAccountConfirmedRequestBody {
        
        /// <summary>
        /// A null cookie is not written, so the element then has no child.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string cookie;
        
        public IsAccountConfirmedRequestBody() {
        }
        
        /// <summary>
        /// Sets the cookie that the confirmation query carries.
        /// </summary>
        public IsAccountConfirmedRequestBody(string cookie) {
            this.cookie = cookie;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class IsAccountConfirmedResponse {
        
        /// <summary>
        /// Reply body element IsAccountConfirmedResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="IsAccountConfirmedResponse", Namespace="http://analyticsserver.example", Order=0)]
        public IsAccountConfirmedResponseBody Body;
        
        public IsAccountConfirmedResponse() {
        }
        
        public IsAccountConfirmedResponse(IsAccountConfirmedResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class IsAccountConfirmedResponseBody {
        
        /// <summary>
        /// The bool is always written, because false is not suppressed here. A missing element on
        /// read still yields false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool IsAccountConfirmedResult;
        
        public IsAccountConfirmedResponseBody() {
        }
        
        /// <summary>
        /// Builds a reply body in code with the given flag.
        /// </summary>
        public IsAccountConfirmedResponseBody(bool IsAccountConfirmedResult) {
            this.IsAccountConfirmedResult = IsAccountConfirmedResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendPasswordRequest {
        
        /// <summary>
        /// The whole body is a SendPassword element holding just userName.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendPassword", Namespace="http://analyticsserver.example", Order=0)]
        public SendPasswordRequestBody Body;
        
        public SendPasswordRequest() {
        }
        
        /// <summary>
        /// `this.` is needed because the parameter hides the Body field.
        /// </summary>
        public SendPasswordRequest(SendPasswordRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class SendPasswordRequestBody {
        
        /// <summary>
        /// The single child element. If userName is null, the SendPassword element goes out empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string userName;
        
        public SendPasswordRequestBody() {
        }
        
        /// <summary>
        /// Sets the user name the request sends.
        /// </summary>
        public SendPasswordRequestBody(string userName) {
            this.userName = userName;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendPasswordResponse {
        
        /// <summary>
        /// Reply body element SendPasswordResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendPasswordResponse", Namespace="http://analyticsserver.example", Order=0)]
        public SendPasswordResponseBody Body;
        
        public SendPasswordResponse() {
        }
        
        public SendPasswordResponse(SendPasswordResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class SendPasswordResponseBody {
        
        /// <summary>
        /// A bool result written whether true or false. Absence on read leaves false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool SendPasswordResult;
        
        public SendPasswordResponseBody() {
        }
        
        /// <summary>
        /// Stores the outcome flag for a response built in code.
        /// </summary>
        public SendPasswordResponseBody(bool SendPasswordResult) {
            this.SendPasswordResult = SendPasswordResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ChangePasswordRequest {
        
        /// <summary>
        /// The whole body is a ChangePassword element. Its three children appear in the Order of
        /// ChangePasswordRequestBody.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChangePassword", Namespace="http://analyticsserver.example", Order=0)]
        public ChangePasswordRequestBody Body;
        
        public ChangePasswordRequest() {
        }
        
        /// <summary>
        /// Assigns the field rather than the parameter of the same name.
        /// </summary>
        public ChangePasswordRequest(ChangePasswordRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class ChangePasswordRequestBody {
        
        /// <summary>
        /// First child (Order 0). A null value is omitted rather than sent empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string userName;
        
        /// <summary>
        /// Second child (Order 1). It is written after userName and before newPassword.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string oldPassword;
        
        /// <summary>
        /// Third child (Order 2). It must stay last to keep the element sequence unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string newPassword;
        
        /// <summary>
        /// All fields start null, which would serialize to an empty ChangePassword element.
        /// </summary>
        public ChangePasswordRequestBody() {
        }
        
        /// <summary>
        /// The old password comes before the new one, matching Order 1 and 2. Both are strings, so
        /// swapping the two arguments still compiles but puts each password under the other's
        /// element.
        /// </summary>
        public ChangePasswordRequestBody(string userName, string oldPassword, string newPassword) {
            this.userName = userName;
            this.oldPassword = oldPassword;
            this.newPassword = newPassword;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ChangePasswordResponse {
        
        /// <summary>
        /// Reply body element ChangePasswordResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChangePasswordResponse", Namespace="http://analyticsserver.example", Order=0)]
        public ChangePasswordResponseBody Body;
        
        public ChangePasswordResponse() {
        }
        
        public ChangePasswordResponse(ChangePasswordResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class ChangePasswordResponseBody {
        
        /// <summary>
        /// Written as true or false. When the reply lacks the element, the field stays false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ChangePasswordResult;
        
        public ChangePasswordResponseBody() {
        }
        
        /// <summary>
        /// Stores the flag for a reply built in code.
        /// </summary>
        public ChangePasswordResponseBody(bool ChangePasswordResult) {
            this.ChangePasswordResult = ChangePasswordResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LogonRequest {
        
        /// <summary>
        /// The whole body is a Logon element with userName and then password.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Logon", Namespace="http://analyticsserver.example", Order=0)]
        public LogonRequestBody Body;
        
        public LogonRequest() {
        }
        
        /// <summary>
        /// `this.Body` sets the field, not the same-named parameter.
        /// </summary>
        public LogonRequest(LogonRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class LogonRequestBody {
        
        /// <summary>
        /// Order 0: written before password. A null userName is left out.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string userName;
        
        /// <summary>
        /// Order 1: follows userName. A null password is left out rather than sent empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        public LogonRequestBody() {
        }
        
        /// <summary>
        /// Argument order matches element order, userName first.
        /// </summary>
        public LogonRequestBody(string userName, string password) {
            this.userName = userName;
            this.password = password;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LogonResponse {
        
        /// <summary>
        /// Reply body element LogonResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LogonResponse", Namespace="http://analyticsserver.example", Order=0)]
        public LogonResponseBody Body;
        
        public LogonResponse() {
        }
        
        public LogonResponse(LogonResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class LogonResponseBody {
        
        /// <summary>
        /// String result with EmitDefaultValue=false: a null result is not written, and an absent
        /// element reads back as null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string LogonResult;
        
        public LogonResponseBody() {
        }
        
        /// <summary>
        /// Stores the returned string in a response built in code.
        /// </summary>
        public LogonResponseBody(string LogonResult) {
            this.LogonResult = LogonResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LogoutRequest {
        
        /// <summary>
        /// The whole body is a Logout element carrying one token child.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Logout", Namespace="http://analyticsserver.example", Order=0)]
        public LogoutRequestBody Body;
        
        public LogoutRequest() {
        }
        
        /// <summary>
        /// Assigns the field rather than the same-named parameter.
        /// </summary>
        public LogoutRequest(LogoutRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class LogoutRequestBody {
        
        /// <summary>
        /// The single argument. A null token leaves the Logout element empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        public LogoutRequestBody() {
        }
        
        /// <summary>
        /// Sets the token the request sends.
        /// </summary>
        public LogoutRequestBody(string token) {
            this.token = token;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LogoutResponse {
        
        /// <summary>
        /// Reply body element LogoutResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LogoutResponse", Namespace="http://analyticsserver.example", Order=0)]
        public LogoutResponseBody Body;
        
        public LogoutResponse() {
        }
        
        public LogoutResponse(LogoutResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class LogoutResponseBody {
        
        /// <summary>
        /// Always written, with false included. A missing element reads as false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool LogoutResult;
        
        public LogoutResponseBody() {
        }
        
        /// <summary>
        /// Builds a reply body in code with the given flag.
        /// </summary>
        public LogoutResponseBody(bool LogoutResult) {
            this.LogoutResult = LogoutResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PublishReportDefinitionRequest {
        
        /// <summary>
        /// The whole body is a PublishReportDefinition element with token and then xml children.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PublishReportDefinition", Namespace="http://analyticsserver.example", Order=0)]
        public PublishReportDefinitionRequestBody Body;
        
        public PublishReportDefinitionRequest() {
        }
        
        /// <summary>
        /// `this.` separates the Body field from the parameter.
        /// </summary>
        public PublishReportDefinitionRequest(PublishReportDefinitionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class PublishReportDefinitionRequestBody {
        
        /// <summary>
        /// Order 0, so the token precedes the xml element. A null token is omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Sent as a plain string, so its markup is escaped inside the element rather than nested
        /// as XML. For example, `&lt;a/&gt;` travels as `&amp;lt;a/&amp;gt;` and reads back
        /// unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string xml;
        
        public PublishReportDefinitionRequestBody() {
        }
        
        /// <summary>
        /// token comes first and xml second, matching their Order values. Both are strings, so the
        /// compiler does not catch swapped arguments.
        /// </summary>
        public PublishReportDefinitionRequestBody(string token, string xml) {
            this.token = token;
            this.xml = xml;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PublishReportDefinitionResponse {
        
        /// <summary>
        /// Reply body element PublishReportDefinitionResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PublishReportDefinitionResponse", Namespace="http://analyticsserver.example", Order=0)]
        public PublishReportDefinitionResponseBody Body;
        
        public PublishReportDefinitionResponse() {
        }
        
        public PublishReportDefinitionResponse(PublishReportDefinitionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class PublishReportDefinitionResponseBody {
        
        /// <summary>
        /// A bool result that is always written. Its absence on read gives false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool PublishReportDefinitionResult;
        
        public PublishReportDefinitionResponseBody() {
        }
        
        /// <summary>
        /// Sets the flag for a response built in code.
        /// </summary>
        public PublishReportDefinitionResponseBody(bool PublishReportDefinitionResult) {
            this.PublishReportDefinitionResult = PublishReportDefinitionResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadRequestRequest {
        
        /// <summary>
        /// The whole body is an UploadRequest element with the same token and xml shape as the
        /// publish messages.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadRequest", Namespace="http://analyticsserver.example", Order=0)]
        public UploadRequestRequestBody Body;
        
        public UploadRequestRequest() {
        }
        
        /// <summary>
        /// Assigns the Body field, not the same-named parameter.
        /// </summary>
        public UploadRequestRequest(UploadRequestRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class UploadRequestRequestBody {
        
        /// <summary>
        /// First child (Order 0). A null token is not written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Second child, holding XML text as an escaped string. A null value drops the element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string xml;
        
        public UploadRequestRequestBody() {
        }
        
        /// <summary>
        /// Same argument order as the Order values: token, then xml.
        /// </summary>
        public UploadRequestRequestBody(string token, string xml) {
            this.token = token;
            this.xml = xml;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadRequestResponse {
        
        /// <summary>
        /// Reply body element UploadRequestResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadRequestResponse", Namespace="http://analyticsserver.example", Order=0)]
        public UploadRequestResponseBody Body;
        
        public UploadRequestResponse() {
        }
        
        public UploadRequestResponse(UploadRequestResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class UploadRequestResponseBody {
        
        /// <summary>
        /// Written for both true and false. If the element is absent, the field reads as false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool UploadRequestResult;
        
        public UploadRequestResponseBody() {
        }
        
        /// <summary>
        /// Stores the flag for a reply built in code.
        /// </summary>
        public UploadRequestResponseBody(bool UploadRequestResult) {
            this.UploadRequestResult = UploadRequestResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PublishReportRequest {
        
        /// <summary>
        /// The whole body is a PublishReport element with token and xml children.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PublishReport", Namespace="http://analyticsserver.example", Order=0)]
        public PublishReportRequestBody Body;
        
        public PublishReportRequest() {
        }
        
        /// <summary>
        /// `this.Body` targets the field.
        /// </summary>
        public PublishReportRequest(PublishReportRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class PublishReportRequestBody {
        
        /// <summary>
        /// Order 0, ahead of xml. A null token is omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// XML content carried as string text, so characters such as &lt; and &amp; are escaped on
        /// the wire. The value is not validated as XML here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string xml;
        
        public PublishReportRequestBody() {
        }
        
        /// <summary>
        /// token first, then xml.
        /// </summary>
        public PublishReportRequestBody(string token, string xml) {
            this.token = token;
            this.xml = xml;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PublishReportResponse {
        
        /// <summary>
        /// Reply body element PublishReportResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PublishReportResponse", Namespace="http://analyticsserver.example", Order=0)]
        public PublishReportResponseBody Body;
        
        public PublishReportResponse() {
        }
        
        public PublishReportResponse(PublishReportResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class PublishReportResponseBody {
        
        /// <summary>
        /// An explicit bool that is always serialized. A missing element reads as false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool PublishReportResult;
        
        public PublishReportResponseBody() {
        }
        
        /// <summary>
        /// Sets the flag for a reply built in code.
        /// </summary>
        public PublishReportResponseBody(bool PublishReportResult) {
            this.PublishReportResult = PublishReportResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DownloadRequestsRequest {
        
        /// <summary>
        /// The whole body is a DownloadRequests element with token and xml children.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DownloadRequests", Namespace="http://analyticsserver.example", Order=0)]
        public DownloadRequestsRequestBody Body;
        
        public DownloadRequestsRequest() {
        }
        
        /// <summary>
        /// Assigns the field rather than the same-named parameter.
        /// </summary>
        public DownloadRequestsRequest(DownloadRequestsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class DownloadRequestsRequestBody {
        
        /// <summary>
        /// First child. A null token is left out.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Second child, escaped XML text. A null value omits the element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string xml;
        
        public DownloadRequestsRequestBody() {
        }
        
        /// <summary>
        /// token first, then xml, as in the Order values.
        /// </summary>
        public DownloadRequestsRequestBody(string token, string xml) {
            this.token = token;
            this.xml = xml;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DownloadRequestsResponse {
        
        /// <summary>
        /// Reply body element DownloadRequestsResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DownloadRequestsResponse", Namespace="http://analyticsserver.example", Order=0)]
        public DownloadRequestsResponseBody Body;
        
        public DownloadRequestsResponse() {
        }
        
        public DownloadRequestsResponse(DownloadRequestsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class DownloadRequestsResponseBody {
        
        /// <summary>
        /// Unlike the bool results of the upload and publish replies, this reply returns a string.
        /// A null value is not written and reads back as null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string DownloadRequestsResult;
        
        public DownloadRequestsResponseBody() {
        }
        
        /// <summary>
        /// Stores the returned string.
        /// </summary>
        public DownloadRequestsResponseBody(string DownloadRequestsResult) {
            this.DownloadRequestsResult = DownloadRequestsResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GenerateReportRequest {
        
        /// <summary>
        /// The whole body is a GenerateReport element with token and xml children.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GenerateReport", Namespace="http://analyticsserver.example", Order=0)]
        public GenerateReportRequestBody Body;
        
        public GenerateReportRequest() {
        }
        
        /// <summary>
        /// `this.` is needed to reach the Body field.
        /// </summary>
        public GenerateReportRequest(GenerateReportRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class GenerateReportRequestBody {
        
        /// <summary>
        /// Order 0. A null token is omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Order 1, carrying XML as escaped string text.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string xml;
        
        public GenerateReportRequestBody() {
        }
        
        /// <summary>
        /// Argument order matches element order: token, then xml.
        /// </summary>
        public GenerateReportRequestBody(string token, string xml) {
            this.token = token;
            this.xml = xml;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GenerateReportResponse {
        
        /// <summary>
        /// Reply body element GenerateReportResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GenerateReportResponse", Namespace="http://analyticsserver.example", Order=0)]
        public GenerateReportResponseBody Body;
        
        public GenerateReportResponse() {
        }
        
        public GenerateReportResponse(GenerateReportResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class GenerateReportResponseBody {
        
        /// <summary>
        /// A string result. Null is omitted on write and reads back as null when the element is
        /// absent.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GenerateReportResult;
        
        public GenerateReportResponseBody() {
        }
        
        /// <summary>
        /// Stores the generated string for a reply built in code.
        /// </summary>
        public GenerateReportResponseBody(string GenerateReportResult) {
            this.GenerateReportResult = GenerateReportResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetBankStatementRequest {
        
        /// <summary>
        /// The whole body is a GetBankStatement element whose only child is token.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetBankStatement", Namespace="http://analyticsserver.example", Order=0)]
        public GetBankStatementRequestBody Body;
        
        public GetBankStatementRequest() {
        }
        
        /// <summary>
        /// Assigns the Body field.
        /// </summary>
        public GetBankStatementRequest(GetBankStatementRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class GetBankStatementRequestBody {
        
        /// <summary>
        /// The only argument. A null token leaves GetBankStatement empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        public GetBankStatementRequestBody() {
        }
        
        /// <summary>
        /// Sets the token to send.
        /// </summary>
        public GetBankStatementRequestBody(string token) {
            this.token = token;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetBankStatementResponse {
        
        /// <summary>
        /// Reply body element GetBankStatementResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetBankStatementResponse", Namespace="http://analyticsserver.example", Order=0)]
        public GetBankStatementResponseBody Body;
        
        public GetBankStatementResponse() {
        }
        
        public GetBankStatementResponse(GetBankStatementResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class GetBankStatementResponseBody {
        
        /// <summary>
        /// A string result. A missing element leaves it null, and an empty string arrives as "".
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetBankStatementResult;
        
        public GetBankStatementResponseBody() {
        }
        
        /// <summary>
        /// Stores the returned string.
        /// </summary>
        public GetBankStatementResponseBody(string GetBankStatementResult) {
            this.GetBankStatementResult = GetBankStatementResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAccountDataRequest {
        
        /// <summary>
        /// The whole body is a GetAccountData element with just a token child.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAccountData", Namespace="http://analyticsserver.example", Order=0)]
        public GetAccountDataRequestBody Body;
        
        public GetAccountDataRequest() {
        }
        
        /// <summary>
        /// `this.Body` sets the field, not the same-named parameter.
        /// </summary>
        public GetAccountDataRequest(GetAccountDataRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class GetAccountDataRequestBody {
        
        /// <summary>
        /// Single child element. A null token is omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        public GetAccountDataRequestBody() {
        }
        
        /// <summary>
        /// Sets the token to send.
        /// </summary>
        public GetAccountDataRequestBody(string token) {
            this.token = token;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAccountDataResponse {
        
        /// <summary>
        /// Reply body element GetAccountDataResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAccountDataResponse", Namespace="http://analyticsserver.example", Order=0)]
        public GetAccountDataResponseBody Body;
        
        public GetAccountDataResponse() {
        }
        
        public GetAccountDataResponse(GetAccountDataResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class GetAccountDataResponseBody {
        
        /// <summary>
        /// A string result with EmitDefaultValue=false: null is not written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetAccountDataResult;
        
        public GetAccountDataResponseBody() {
        }
        
        /// <summary>
        /// Stores the returned string.
        /// </summary>
        public GetAccountDataResponseBody(string GetAccountDataResult) {
            this.GetAccountDataResult = GetAccountDataResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckValidBanknoteRequest {
        
        /// <summary>
        /// The whole body is a CheckValidBanknote element with token and banknote children.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckValidBanknote", Namespace="http://analyticsserver.example", Order=0)]
        public CheckValidBanknoteRequestBody Body;
        
        public CheckValidBanknoteRequest() {
        }
        
        /// <summary>
        /// Assigns the field rather than the same-named parameter.
        /// </summary>
        public CheckValidBanknoteRequest(CheckValidBanknoteRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class CheckValidBanknoteRequestBody {
        
        /// <summary>
        /// Order 0, written before banknote. A null token is left out.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Order 1. A null banknote leaves only the token element in the request.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string banknote;
        
        public CheckValidBanknoteRequestBody() {
        }
        
        /// <summary>
        /// token first, then banknote. Both are strings, so swapped arguments still compile.
        /// </summary>
        public CheckValidBanknoteRequestBody(string token, string banknote) {
            this.token = token;
            this.banknote = banknote;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckValidBanknoteResponse {
        
        /// <summary>
        /// Reply body element CheckValidBanknoteResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckValidBanknoteResponse", Namespace="http://analyticsserver.example", Order=0)]
        public CheckValidBanknoteResponseBody Body;
        
        public CheckValidBanknoteResponse() {
        }
        
        public CheckValidBanknoteResponse(CheckValidBanknoteResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class CheckValidBanknoteResponseBody {
        
        /// <summary>
        /// Always written as true or false. A missing element reads as false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool CheckValidBanknoteResult;
        
        public CheckValidBanknoteResponseBody() {
        }
        
        /// <summary>
        /// Sets the flag for a reply built in code.
        /// </summary>
        public CheckValidBanknoteResponseBody(bool CheckValidBanknoteResult) {
            this.CheckValidBanknoteResult = CheckValidBanknoteResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DepositRequest {
        
        /// <summary>
        /// The whole body is a Deposit element with token, feed and banknote children in that
        /// order.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Deposit", Namespace="http://analyticsserver.example", Order=0)]
        public DepositRequestBody Body;
        
        public DepositRequest() {
        }
        
        /// <summary>
        /// `this.` targets the Body field.
        /// </summary>
        public DepositRequest(DepositRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class DepositRequestBody {
        
        /// <summary>
        /// Order 0, the first child. A null token is omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Order 1, between token and banknote. A null feed is not written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string feed;
        
        /// <summary>
        /// Order 2, the last child. A null banknote is not written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string banknote;
        
        public DepositRequestBody() {
        }
        
        /// <summary>
        /// The three string arguments follow the Order values. Reordering them at a call site still
        /// compiles but moves the values between elements.
        /// </summary>
        public DepositRequestBody(string token, string feed, string banknote) {
            this.token = token;
            this.feed = feed;
            this.banknote = banknote;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DepositResponse {
        
        /// <summary>
        /// Reply body element DepositResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DepositResponse", Namespace="http://analyticsserver.example", Order=0)]
        public DepositResponseBody Body;
        
        public DepositResponse() {
        }
        
        public DepositResponse(DepositResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class DepositResponseBody {
        
        /// <summary>
        /// A bool result written for both values. A missing element reads as false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool DepositResult;
        
        public DepositResponseBody() {
        }
        
        /// <summary>
        /// Stores the flag for a reply built in code.
        /// </summary>
        public DepositResponseBody(bool DepositResult) {
            this.DepositResult = DepositResult;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReportUsageRequest {
        
        /// <summary>
        /// The whole body is a ReportUsage element with token, feed, reportType and seconds in that
        /// order.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReportUsage", Namespace="http://analyticsserver.example", Order=0)]
        public ReportUsageRequestBody Body;
        
        public ReportUsageRequest() {
        }
        
        /// <summary>
        /// Assigns the field rather than the same-named parameter.
        /// </summary>
        public ReportUsageRequest(ReportUsageRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class ReportUsageRequestBody {
        
        /// <summary>
        /// Order 0, the first child. A null token is omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string token;
        
        /// <summary>
        /// Order 1. A null feed is not written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string feed;
        
        /// <summary>
        /// Order 2. A null reportType is not written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string reportType;
        
        /// <summary>
        /// A double without EmitDefaultValue=false, so 0 is still written and the element is
        /// present in every request. For example, 1.5 seconds goes out as 1.5 after the three
        /// string elements.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public double seconds;
        
        public ReportUsageRequestBody() {
        }
        
        /// <summary>
        /// Argument order matches Order 0 to 3. Only seconds differs in type, so the compiler
        /// catches that argument misplaced but not swapped strings.
        /// </summary>
        public ReportUsageRequestBody(string token, string feed, string reportType, double seconds) {
            this.token = token;
            this.feed = feed;
            this.reportType = reportType;
            this.seconds = seconds;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ReportUsageResponse {
        
        /// <summary>
        /// Reply body element ReportUsageResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReportUsageResponse", Namespace="http://analyticsserver.example", Order=0)]
        public ReportUsageResponseBody Body;
        
        public ReportUsageResponse() {
        }
        
        public ReportUsageResponse(ReportUsageResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://analyticsserver.example")]
    public partial class ReportUsageResponseBody {
        
        /// <summary>
        /// An explicit bool that is always written. Its absence on read gives false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ReportUsageResult;
        
        public ReportUsageResponseBody() {
        }
        
        /// <summary>
        /// Sets the flag for a reply built in code.
        /// </summary>
        public ReportUsageResponseBody(bool ReportUsageResult) {
            this.ReportUsageResult = ReportUsageResult;
        }
    }
    
}
