/*
 * Fits the shared smart step-into handler to CorDebug threads, after-step states and step
 * contexts, registered for CorDebug sessions.
 */
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl;

#nullable enable
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorSmartStepIntoHandler(CorDebuggerSession session, ILogger logger) :
  SmartStepIntoHandler<ICorThread, CorAfterStepState, CorStepContext>(session, logger);
