/*
 * Extension helpers that turn native Bixby error codes into booleans, log entries or exceptions.
 * ThrowIfFailed logs at error level and throws the exception chosen by GetException, while
 * WarnIfFailed only logs at debug level and returns false. Caller attributes capture the call site
 * and pass it on to the logger.
 */
using System;
using System.Runtime.CompilerServices;


internal static class ErrorCodeExtensions
{
    internal static bool IsSuccess(this Interop.ErrorCode err)
    {
        return (err == Interop.ErrorCode.None);
    }

    internal static bool IsFailed(this Interop.ErrorCode err)
    {
        return (!IsSuccess(err));
    }

    /// <summary>
    /// Returns true on None; on any failure it logs and returns false without throwing.
    /// </summary>
    internal static bool WarnIfFailed(this Interop.ErrorCode err, string msg, [CallerFilePath] string file = "", [CallerMemberName] string func = "", [CallerLineNumber] int line = 0)
    {
        if (IsFailed(err))
        {
            Interop.Log.Debug(msg + ", err: " + err, file, func, line);
            return false;
        }
        else
        {
            return true;
        }
    }

    internal static bool ThrowIfFailed(this Interop.ErrorCode err, string msg, [CallerFilePath] string file = "", [CallerMemberName] string func = "", [CallerLineNumber] int line = 0)
    {
        if (IsFailed(err))
        {
            Interop.Log.Error(msg + ", err: " + err, file, func, line);
            throw err.GetException(msg);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// InvalidState, AlreadyInProgress and any unlisted value fall through to
    /// InvalidOperationException; the message always ends with the code's name, e.g. "msg, err:
    /// NotSupported".
    /// </summary>
    internal static Exception GetException(this Interop.ErrorCode err, string message)
    {
        var fullMessage = message + ", err: " + err;
        switch (err)
        {
            case Interop.ErrorCode.InvalidParameter:
                return new ArgumentException(fullMessage);
            case Interop.ErrorCode.OutOfMemory:
                return new OutOfMemoryException(fullMessage);
            case Interop.ErrorCode.PermissionDenied:
                return new UnauthorizedAccessException(fullMessage);
            case Interop.ErrorCode.NotSupported:
                return new NotSupportedException(fullMessage);
            case Interop.ErrorCode.InvalidState:
                break;
        }
        return new InvalidOperationException(fullMessage);
    }
}
