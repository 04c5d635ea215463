using System;
using Tizen.Applications;

namespace Tizen.Bixby
{
    /// <summary>
    /// Data for one action request. ActionHandlerKey must be passed to
    /// CompleteExecutionRequestHandler to answer the request.
    /// </summary>
    public class ActionRequestEventArgs : EventArgs
    {
        internal ActionRequestEventArgs(int key, IntPtr message)
        {
            ActionHandlerKey = key;
            // parameter in request should not be released, because it's only valid within request callback.
            Parameters = new Bundle(new SafeBundleHandle(message, false));
        }

        public int ActionHandlerKey
        {
            get;
            internal set;
        }

        public Bundle Parameters
        {
            get;
            internal set;
        }

        public string Response
        {
            internal get;
            set;
        }       
}
}
