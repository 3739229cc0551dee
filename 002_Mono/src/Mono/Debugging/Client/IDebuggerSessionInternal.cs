/*
 * Extends the debugger session with what the debugger's own parts use: expression evaluators, path
 * resolution and raising target notifications. Generic layers build on it, adding a debugging
 * helper typed by value and then binding the evaluation context and type types. The
 * three-parameter interface adds no members of its own.
 */
using System.Diagnostics.CodeAnalysis;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Handler signature that takes a break event together with its trace text.
  /// </summary>
  public delegate void BreakpointTraceHandler(BreakEvent be, string trace);

  /// <summary>
  /// The session as the debugger's own parts see it.
  /// </summary>
  public interface IDebuggerSessionInternal : IDebuggerSession
  {
    IExpressionEvaluators Evaluators { get; }

    IPathResolutionManager PathResolutionManager { get; }

    void RaiseTargetNotificationSent(string message, NotificationType type, NotificationSubject subject);
  }

  /// <summary>
  /// Adds a debugging helper whose values are of reference type TValue.
  /// </summary>
  public interface IDebuggerSessionInternal<TValue> : IDebuggerSessionInternal
    where TValue : class
  {
    IDebuggingHelper<TValue> DebuggingHelper { get; }
  }

  /// <summary>
  /// The session with the backend's evaluation context and type types as well.
  /// </summary>
  [SuppressMessage("ReSharper", "InconsistentNaming")]
  public interface IDebuggerSessionInternal<TContext, TType, TValue> : IDebuggerSessionInternal<TValue>
    where TContext : EvaluationContext
    where TType : class
    where TValue : class
  {
  }
}
