/*
 * Keeps one application handler per action id and mirrors each add or remove with a native
 * registration of the shared callback supplied by Bixby. Bixby looks up the handler by the action
 * name native code reports, then raises it with the request's key and parameters. Clear
 * unregisters every stored id and empties the dictionary.
 */
using System;
using System.Collections.Generic;

namespace Tizen.Bixby
{
    public class ExecutionRequestHandlerMap
    {
        private Interop.ExecutionRequestCallback _callback;
        private Dictionary<string, EventHandler<ActionRequestEventArgs>> _executionCallbacks;

        internal ExecutionRequestHandlerMap(Interop.ExecutionRequestCallback callback)
        {
            _callback = callback;
            _executionCallbacks = new Dictionary<string, EventHandler<ActionRequestEventArgs>>();
        }

        public EventHandler<ActionRequestEventArgs> this[string key]
        {
            // Throws KeyNotFoundException for an id with no stored handler.
            internal get
            {
                return _executionCallbacks[key];
            }

            set
            {
                // Add throws ArgumentException if the id already has a handler, before any native
                // call, so replacing a handler requires setting null first.
                if (value != null)
                {
                    _executionCallbacks.Add(key, value);
                    Interop.SetActionExecutionCallback(key, _callback);
                }
                else
                {
                    // Native unregistration comes first; if it throws, the entry stays.
                    Interop.ClearActionExecutionCallback(key);
                    _executionCallbacks.Remove(key);
                }
            }
        }

        private void ExecutionRequestCallback(IntPtr actionHandler, IntPtr requestParameters, IntPtr userData)
        {
            Interop.Log.Debug("Processing action execution request");

            int actionHandlerKey = ++Bixby._lastRequestKey;
            Bixby._requestKeyAddressMap.Add(actionHandlerKey, actionHandler);

            Interop.GetNameRequest(actionHandler, out string name);


            var eventHandler = _executionCallbacks[name];
            if (eventHandler == null) return;

            ActionRequestEventArgs args = new ActionRequestEventArgs(actionHandlerKey, requestParameters);
            eventHandler(this, args);
        }

        internal void Clear()
        {
            foreach (var entry in _executionCallbacks)
            {
                Interop.ClearActionExecutionCallback(entry.Key);
            }
            _executionCallbacks.Clear();
        }
    }
}
