/*
 * Turns an evaluation result that holds a thrown exception into an
 * EvaluatorExceptionThrownException named after the exception's exact runtime type, and formats a
 * debugger type's name in CLR style. ThrowIfException returns the same result when no exception
 * was thrown, so calls can chain. GetTypeName resolves the metadata type through the session.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.DebuggerEventArgs;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorDebugUtils;

namespace Mono.Debugging.Win32
{
  public static class CorOperationResultEx
  {
    public static OperationResult<ICorValue> ThrowIfException(
      this OperationResult<ICorValue> operationRes, [NotNull] CorDebuggerSession session)
    {
      if (operationRes.ResultIsException)
      {
        string exceptionName = GetTypeName(session, operationRes.Result.Value.GetExactType());
        throw new EvaluatorExceptionThrownException<ICorValue>(operationRes.Result, exceptionName);
      }
      return operationRes;
    }

    public static string GetTypeName(CorDebuggerSession corDebuggerSession, ICorDebugType type)
    {
      // A null type gives an empty name instead of an exception, so ThrowIfException can still
      // build its exception.
      if (type == null) return string.Empty;

      var metadataType = type.GetMetadataType(corDebuggerSession);

      // captured interfaces are used under the hood, let's find the real interface name
      if (metadataType is IMetadataClassType { Type: ComMetadataTypeInfo comMetadataTypeInfo } &&
          !comMetadataTypeInfo.ComInterfaces.IsEmpty())
        return comMetadataTypeInfo.ComInterfaces.First().FormatTypeNameClrStyle();

      // Also reached when the COM type info lists no interfaces, so the plain metadata type name
      // is used.
      return metadataType.FormatTypeNameClrStyle();
    }
  }
}
