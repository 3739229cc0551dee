/*
 * Helpers for the Win32 debugger code around ICorDebug calls. They wrap calls that may fail with
 * COM errors, recognise async state-machine MoveNext methods, and turn debugger HRESULTs into
 * readable messages or evaluator exceptions. Each helper is static and keeps no state, so they can
 * be called in any order.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.UI.Interop;
using Mono.Debugging.Client;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Win32
{
  public static class CorDebugUtil
  {
    /// <summary>
    /// Runs factory and returns its result. A COMException is logged as a warning under a logger
    /// named after callName, and defaultValue is returned in its place. Any other exception still
    /// reaches the caller.
    /// </summary>
    public static T CallHandlingComExceptions<T>(Func<T> factory, string callName, T defaultValue = default(T))
    {
      try
      {
        return factory();
      }
      catch (COMException ex)
      {
        ILoggerEx.Warn(Logger.GetLogger(callName), "Exception in {0}: {1}", callName, ex.Message);
        return defaultValue;
      }
    }

    public static void AssertMTA()
    {
    }    

    /// <summary>
    /// True only when the method implements exactly one interface method, and that method is
    /// MoveNext of IAsyncStateMachine. A method with no metadata info, no implemented methods or
    /// several of them yields false.
    /// </summary>
    public static bool IsStateMachineMoveNextMethod(this ICorDebugFunction function, CorDebuggerSession session)
    {
      var methodSpecification = CorMetadataUtil.GetMethodInfo(function, session);
      if (methodSpecification == null || methodSpecification.Method.ImplementedMethods.Count != 1)
        return false;

      var implementedMethod = methodSpecification.Method.ImplementedMethods[0];
      return implementedMethod.Method.Name == "MoveNext" &&
             implementedMethod.OwnerType.Type.FullyQualifiedName == "System.Runtime.CompilerServices.IAsyncStateMachine";
    }

    /// <summary>
    /// Recognises only the HRESULTs that forbid a function evaluation at the thread's current
    /// point, and wraps each in an EvaluatorException that carries the reason. Any other code
    /// returns null, so callers can fall back to handling the original exception.
    /// </summary>
    [CanBeNull]
    public static EvaluatorException TryConvertToEvalException([NotNull] this ExternalException ex)
    {
      string reason = null;
      switch ((HResults)ex.ErrorCode)
      {
        case HResults.CORDBG_E_FUNC_EVAL_BAD_START_POINT:
          reason = "Bad starting point to perform evaluation";
          break;
        case HResults.CORDBG_E_ILLEGAL_AT_GC_UNSAFE_POINT:
          reason = "The thread is not at a GC-safe point";
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_PROLOG:
          reason = "The thread is in the prolog";
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_NATIVE_CODE:
          reason = "The thread is in native code";
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_OPTIMIZED_CODE:
          reason = "The thread is in optimized code";
          break;
        case HResults.CORDBG_E_ILLEGAL_IN_STACK_OVERFLOW:
          reason = "The thread is in stack overflow state";
          break;
      }
      return reason != null
        ? new EvaluatorException("Evaluation is not allowed: {0}", reason)
        : null;
    }

    /// <summary>
    /// Maps a SetIP failure HRESULT to a message. Codes with the same meaning share one text, such
    /// as the two out-of-finally codes or the bad start and end sequence-point codes. Any code not
    /// listed falls through to the generic message.
    /// </summary>
    public static string GetSetIPErrorMessage(int hr)
    {
      var error = (HResults) hr;
      switch (error)
      {
        case HResults.CORDBG_E_SET_IP_NOT_ALLOWED_ON_EXCEPTION:
          return "SetIP is not allowed on exception";
        case HResults.CORDBG_E_SET_IP_IMPOSSIBLE:
          return "The operation cannot be completed";
        case HResults.CORDBG_E_SET_IP_NOT_ALLOWED_ON_NONLEAF_FRAME:
          return "Attempt to SetIP on non-leaf frame";
        case HResults.CORDBG_E_CANT_SET_IP_INTO_FINALLY:
          return "Attempt to SetIP into finally block";
        case HResults.CORDBG_E_CANT_SET_IP_OUT_OF_FINALLY:
        case HResults.CORDBG_E_CANT_SET_IP_OUT_OF_FINALLY_ON_WIN64:
          return "Attempt to SetIP out of finally block";
        case HResults.CORDBG_E_CANT_SET_IP_INTO_CATCH:
          return "Attempt to SetIP into catch block";
        case HResults.CORDBG_E_CANT_SET_IP_OUT_OF_CATCH_ON_WIN64:
          return "Attempt to SetIP out of catch block";
        case HResults.CORDBG_E_CANT_SET_IP_INTO_OR_OUT_OF_FILTER:
          return "Attempt to SetIP into or out of filter";
        case HResults.CORDBG_S_BAD_START_SEQUENCE_POINT:
        case HResults.CORDBG_S_BAD_END_SEQUENCE_POINT:
          return "Attempt to SetIP from non-sequence point";
        case HResults.CORDBG_S_INSUFFICIENT_INFO_FOR_SET_IP:
          return "Insufficient information to fix program flow";
      }
      // The HResults value itself is formatted into the generic text.
      return "Unexpected error {0}".FormatEx(error);
    }
  }
}
