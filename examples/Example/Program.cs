// An app answering the assistant service, and the service's side played through the stand-in.
using System;
using Tizen.Applications;
using Tizen.Bixby;
using Tizen.Bixby.Stubs;

var bixby = Bixby.Instance;
// Answers at once with fixed JSON, using the request's key to say which request is answered.
bixby.ApplicationStateRequestedEventHandler = (sender, e) =>
    bixby.CompleteApplicationStateRequestHandler(e.AppStateHandlerKey, "{\"screen\":\"main\"}");
// Handlers are set per action name; this one answers with the "name" parameter.
bixby.ActionExecutionRequestedEventHandler["greet"] = (sender, e) =>
    bixby.CompleteExecutionRequestHandler(e.ActionHandlerKey, "Hello, " + e.Parameters.GetItem("name") + "!");

// The request number is 0 when no app-state handler is registered.
int state = Service.SendStateRequest();
Console.WriteLine("state: " + Service.GetAnswer(state));
foreach (var name in args)
{
    var parameters = new Bundle();
    parameters.AddItem("name", name);
    int action = Service.SendActionRequest("greet", parameters.SafeBundleHandle);
    Console.WriteLine("greet " + name + ": " + Service.GetAnswer(action));
}

// Unregisters every handler this app set.
bixby.Dispose();
