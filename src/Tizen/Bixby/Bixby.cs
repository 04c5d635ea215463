/*
 * Singleton front end that relays native Bixby requests to application event handlers and sends
 * their answers back. Each native callback stores its native handle in the static
 * _requestKeyAddressMap under a freshly incremented int key, and hands only that key to the
 * handler. The application later passes that key with its response to a Complete method, which
 * removes the entry and hands the handle and response to native code. Dispose unregisters
 * callbacks, deinitializes the library and resets the singleton.
 */
using System;
using System.Collections.Generic;
using Tizen.Applications;

namespace Tizen.Bixby
{
    public class Bixby : IDisposable
    {

        private static Bixby _instance;
        private bool isDisposed = false;
        private EventHandler<StateRequestEventArgs> _stateRequestHandler;

        /// <summary>
        /// State and action requests share this map, so keys are unique across both kinds. An entry
        /// lives from its callback until the matching Complete call.
        /// </summary>
        public static Dictionary<int, IntPtr> _requestKeyAddressMap;

        /// <summary>
        /// The last key handed out. Each request gets the next one, as a 64-bit native handle need
        /// not fit an int.
        /// </summary>
        internal static int _lastRequestKey;

        /// <summary>
        /// Private, so instances come only from Instance. The handler map is built before
        /// Interop.Initialize runs, with this object's ExecutionRequestCallback as the delegate it
        /// registers for each action id.
        /// </summary>
        private Bixby()
        {
            Interop.Log.Debug("[DV] Bixby service initialized started");
            _stateRequestHandler = null;

            ActionExecutionRequestedEventHandler = new ExecutionRequestHandlerMap(ExecutionRequestCallback);
            _requestKeyAddressMap = new Dictionary<int, IntPtr>();
            Interop.Initialize();

            Interop.Log.Debug("Bixby service initialized");
        }

        public static Bixby Instance
        {
            get {
                if (_instance == null)
                {
                    _instance = new Bixby();
                }
                return _instance;
                }
        }

        /// <summary>
        /// Write-only. Null unregisters natively, the first non-null value registers
        /// StateRequestCallback, and replacing an existing handler unregisters and then registers
        /// again. The stored handler is updated last, so if a native call throws it keeps its
        /// previous value.
        /// </summary>
        public EventHandler<StateRequestEventArgs> ApplicationStateRequestedEventHandler
        {
            set
            {
                if (isDisposed) throw new ObjectDisposedException("Bixby object is already disposed");

                if (value == null)
                {
                    Interop.ClearStateRequestCallback();
                }
                else if (_stateRequestHandler == null)
                {
                    Interop.SetStateRequestCallback(StateRequestCallback);
                }
                else
                {
                    Interop.ClearStateRequestCallback();
                    Interop.SetStateRequestCallback(StateRequestCallback);
                }
                _stateRequestHandler = value;
            }
        }


        public ExecutionRequestHandlerMap ActionExecutionRequestedEventHandler
        {
            get;
            internal set;
        }

        public void CompleteApplicationStateRequestHandler(int appStateHandlerKey, string ApplicationState)
        {
            if (isDisposed) return;

            // After disposal, or with a key already used or never issued, this does nothing. The
            // entry is removed before the native call, so a key works at most once even if that
            // call throws.
            if (_requestKeyAddressMap.ContainsKey(appStateHandlerKey))
            {
                IntPtr appStateHandlerValue = _requestKeyAddressMap[appStateHandlerKey];
                _requestKeyAddressMap.Remove(appStateHandlerKey);
                Interop.CompleteApplicationStateRequest(appStateHandlerValue, ApplicationState);
            }
        }

        public void CompleteExecutionRequestHandler(int actionHandlerkey, string response)
        {
            if (isDisposed) return;

            if (_requestKeyAddressMap.ContainsKey(actionHandlerkey))
            {
                IntPtr actionHandlerValue = _requestKeyAddressMap[actionHandlerkey];
                _requestKeyAddressMap.Remove(actionHandlerkey);
                Interop.CompleteExecutionRequest(actionHandlerValue, response);
            }
        }

        private void StateRequestCallback(IntPtr appStateHandler, IntPtr userData)
        {
            Interop.Log.Debug("Processing application state request");

            // Returns before issuing a key, so an ignored request leaves nothing in the map.
            if (isDisposed || _stateRequestHandler == null) return;

            // Pre-increment: with _lastRequestKey at 0, the first request gets key 1.
            int appStateHandlerKey = ++_lastRequestKey;
            _requestKeyAddressMap.Add(appStateHandlerKey, appStateHandler);

            StateRequestEventArgs args = new StateRequestEventArgs(appStateHandlerKey);
            _stateRequestHandler(this, args);
        }

        private void ExecutionRequestCallback(IntPtr actionHandler, IntPtr requestParameters, IntPtr userData)
        {
            Interop.Log.Debug("Processing action execution request");

            int actionHandlerKey = ++_lastRequestKey;
            _requestKeyAddressMap.Add(actionHandlerKey, actionHandler);

            // The name native code reports selects the handler registered for that action id in
            // the map.
            Interop.GetNameRequest(actionHandler, out string name);
            
            var eventHandler = ActionExecutionRequestedEventHandler[name];
            if (eventHandler == null) return;

            ActionRequestEventArgs args = new ActionRequestEventArgs(actionHandlerKey, requestParameters);
            eventHandler(this, args);
        }

        /// <summary>
        /// isDisposed is set first, so a second call does nothing. The finalizer runs the same
        /// native cleanup, since disposing is never checked.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;

                ActionExecutionRequestedEventHandler?.Clear();
                if (_stateRequestHandler != null) {
                    Interop.ClearStateRequestCallback();
                }
                Interop.actionExecutionCallbackHolderList.Clear();
                Interop.appStateCallbackHolderList.Clear();
                Interop.Deinitialize();
                Interop.Log.Debug("Bixby service de-initialized");

                _stateRequestHandler = null;
                // Clearing the singleton lets the next Instance access create and initialize a
                // fresh object.
                _instance = null;

            }
        }
        
        ~Bixby()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
