// The assistant service's side of the libbixby.so stand-in: sends the app its requests and
// reads back the answers given for them.
using System.Runtime.InteropServices;
using Tizen.Applications;

namespace Tizen.Bixby.Stubs
{
    public static class Service
    {
        /// <summary>
        /// Returns the request's number, or 0 when no app-state callback is registered.
        /// </summary>
        [DllImport("libbixby.so", EntryPoint = "bixby_stub_send_app_state_request")]
        public static extern int SendStateRequest();

        /// <summary>
        /// Returns the request's number, or 0 when no callback is registered for actionId.
        /// </summary>
        [DllImport("libbixby.so", EntryPoint = "bixby_stub_send_action_request")]
        public static extern int SendActionRequest(string actionId, SafeBundleHandle parameters);

        /// <summary>
        /// The answer given for the request with that number, or null while it is unanswered.
        /// </summary>
        [DllImport("libbixby.so", EntryPoint = "bixby_stub_get_answer")]
        public static extern string GetAnswer(int request);
    }
}
