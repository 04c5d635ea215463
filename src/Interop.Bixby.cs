/*
 * Wraps the native Bixby library: P/Invoke entry points return an ErrorCode, and thin wrapper
 * methods turn any failure into a logged exception through ThrowIfFailed. Managed delegates passed
 * to native registration are also appended to two static lists, so they stay reachable while
 * native code holds their function pointers. Each Complete wrapper takes the native handle that
 * arrived in the matching callback and returns it with a response string. Log prefixes every
 * message with a fixed SDK version string under one log tag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal static class Interop
{
    internal static class Libraries
    {
        public const string Bixby2 = "libbixby.so";
    }

    /// <summary>
    /// Delegates are only ever appended here, and Bixby.Dispose clears both lists at once. Holding
    /// them keeps each delegate alive while the native library may still invoke it.
    /// </summary>
    public static List<ExecutionRequestCallback> actionExecutionCallbackHolderList = new List<ExecutionRequestCallback>();
    public static List<StateRequestCallback> appStateCallbackHolderList = new List<StateRequestCallback>();

    internal class Log
    {
        private const string LogTag = "BIXBY_CSHARP";
        private const string AppSdkReleaseVersionNumber = "v1.0-beta.1.4.11 : ";

        /// <summary>
        /// Caller attributes are forwarded, so when a caller passes its own file, member and line,
        /// the log shows that original call site.
        /// </summary>
        internal static void Debug(string msg, [CallerFilePath] string file = "", [CallerMemberName] string func = "", [CallerLineNumber] int line = 0)
        {
            Tizen.Log.Debug(LogTag, AppSdkReleaseVersionNumber + msg, file, func, line);
        }

        internal static void Error(string msg, [CallerFilePath] string file = "", [CallerMemberName] string func = "", [CallerLineNumber] int line = 0)
        {
            Tizen.Log.Error(LogTag, AppSdkReleaseVersionNumber + msg, file, func, line);
        }
    }

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_initialize")]
    internal static extern ErrorCode Initialization();

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_deinitialize")]
    internal static extern ErrorCode Deinitialization();

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_set_app_state_request_cb")]
    internal static extern ErrorCode SetAppStateRequestCallback(StateRequestCallback callback, IntPtr userData);

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_unset_app_state_request_cb")]
    internal static extern ErrorCode UnsetStateRequestCallback();

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_complete_app_state_request")]
    internal static extern ErrorCode CompleteStateRequest(IntPtr appStateHandler, string appState);

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_set_action_execution_cb")]
    internal static extern ErrorCode SetActionExecutionCallback(string actionId, ExecutionRequestCallback callback, IntPtr userData);

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_unset_action_execution_cb")]
    internal static extern ErrorCode ClearActionExecutionCallback(string actionId);

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_complete_action_execution")]
    internal static extern ErrorCode CompleteActionExecutionRequest(IntPtr actionHandler, string actionResult);

    [DllImport(Libraries.Bixby2, EntryPoint = "bixby_get_action_name")]
    internal static extern ErrorCode GetActionNameRequest(IntPtr actionHandler, out string actionId);

    /// <summary>
    /// Native code invokes these as cdecl function pointers. Every registration in this class
    /// passes IntPtr.Zero as userData, so that argument carries nothing.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void StateRequestCallback(IntPtr appStateHandler, IntPtr userData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void ExecutionRequestCallback(IntPtr actionHandler, IntPtr parameters, IntPtr userData);

    /// <summary>
    /// Every failure value sets the sign bit, so all failures are negative. For example,
    /// InvalidParameter is int.MinValue | 0x02 = -2147483646, and None is the only non-negative
    /// value.
    /// </summary>
    internal enum ErrorCode
    {
        None = 0,
        InvalidState = BIXBY2_ERROR | 0x01,
        InvalidParameter = BIXBY2_ERROR | 0x02,
        OutOfMemory = BIXBY2_ERROR | 0x03,
        PermissionDenied = BIXBY2_ERROR | 0x04,
        AlreadyInProgress = BIXBY2_ERROR | 0x05,
        NotSupported = BIXBY2_ERROR | 0x06,
    }

    /// <summary>
    /// Only the sign bit is set. It is ORed into each error code's low bits.
    /// </summary>
    private const int BIXBY2_ERROR = int.MinValue;

    /// <summary>
    /// Throws if the native library reports failure; the success message is logged only after the
    /// call returns None.
    /// </summary>
    internal static void Initialize()
    {
        Interop.Initialization().ThrowIfFailed("Failed to initialize");
        Interop.Log.Debug("Successfull intialization");
    }

    internal static void Deinitialize()
    {
        Interop.Deinitialization().ThrowIfFailed("Failed to deinitialize");
        Interop.Log.Debug("Successfull deinitialization");
    }

    /// <summary>
    /// The delegate is stored before the native call, so it stays referenced even if registration
    /// throws. Each call adds another entry, and nothing removes it except Bixby.Dispose.
    /// </summary>
    internal static void SetStateRequestCallback(StateRequestCallback callback) {
        Interop.appStateCallbackHolderList.Add(callback);
        Interop.SetAppStateRequestCallback(callback, IntPtr.Zero).ThrowIfFailed("Failed to set state request callback");
        Interop.Log.Debug("Successfull registered state request callback");
    }

    internal static void ClearStateRequestCallback()
    {
        Interop.UnsetStateRequestCallback().ThrowIfFailed("Failed to unset state request callback");
        Interop.Log.Debug("Successfull de-registered state request callback");
    }

    /// <summary>
    /// A null response is rejected with ArgumentException before reaching native code; an empty
    /// string is passed through.
    /// </summary>
    internal static void CompleteApplicationStateRequest(IntPtr appStateHandler, string appState)
    {
        if (appState == null)
        {
            throw ErrorCode.InvalidParameter.GetException("Response string for application state request can not be null");
        }

        Interop.CompleteStateRequest(appStateHandler, appState).ThrowIfFailed("Failed to complete state request");
        Interop.Log.Debug("Finished processing application state request");
    }

    /// <summary>
    /// The callback is appended before the id is checked. A null or empty id throws
    /// ArgumentException, and a null callback unregisters the id instead of registering it.
    /// </summary>
    internal static void SetActionExecutionCallback(string actionId, ExecutionRequestCallback callback)
    {
        Interop.actionExecutionCallbackHolderList.Add(callback);
        if (String.IsNullOrEmpty(actionId))
        {
            throw ErrorCode.InvalidParameter.GetException("Action id field can not be null or empty");
        }

        if (callback != null)
        {
            Interop.SetActionExecutionCallback(actionId, callback, IntPtr.Zero).ThrowIfFailed("Failed to set action execution request callback");
            Interop.Log.Debug("Successfull registered action execution request callback for "+actionId);
        }
        else
        {
            Interop.ClearActionExecutionCallback(actionId).ThrowIfFailed("Failed to unset action execution request callback");
            Interop.Log.Debug("Successfull de-registered action execution request callback for " + actionId);
        }
    }

    /// <summary>
    /// As with state requests, only null is rejected here; the handle is passed to native code
    /// unchecked.
    /// </summary>
    internal static void CompleteExecutionRequest(IntPtr actionHandler, string actionResult)
    {
        if (actionResult == null)
        {
            throw ErrorCode.InvalidParameter.GetException("Response string for execution request can not be null");
        }

        Interop.CompleteActionExecutionRequest(actionHandler, actionResult).ThrowIfFailed("Failed to complete action execution request");
        Interop.Log.Debug("Finished processing action execution request");
    }

    /// <summary>
    /// Asks native code for the action name attached to actionHandler. Bixby uses that name to pick
    /// the handler registered for the action id.
    /// </summary>
    internal static void GetNameRequest(IntPtr actionHandler, out string actionId)
    {
        Interop.Log.Debug("Finished processing action execution request     .....");
        Interop.GetActionNameRequest(actionHandler, out actionId).ThrowIfFailed("Failed to get action name");
    }
}
