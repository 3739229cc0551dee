/*
 * Drives sequence-point stepping for the Cor debugger and decides what to do when a step
 * completes. Step into and step over hand the current sequence point's IL range to the context's
 * stepper and resume the threads; step out is declined. When a step lands, TryStepComplete
 * resolves a sequence point for the new frame. From the step reason, session options and whether
 * the source file exists, it then chooses to stop or to step again into, over or out.
 */
using System;
using Debugger.Common;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class SequencePointsStepper : IAdditionalStepper<ICorThread, CorStepContext>,
                                       IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
  {
    private static readonly JetBrains.Util.ILogger myLogger = Logger.GetLogger<SequencePointsStepper>();

    private readonly CorDebuggerSession mySession;

        public int Priority => 50;

        public SequencePointsStepper(CorDebuggerSession session)
        {
            mySession = session;
        }

        public bool TryStepInto(CorStepContext stepContext)
        {
            return TryStep(stepContext, true);
        }

        public bool TryStepOver(CorStepContext stepContext)
        {
            return TryStep(stepContext, false);
        }

        /// <summary>
        /// With a known range, the runtime steps until execution leaves that IL range; with none,
        /// an empty range array is passed. Either way threads are resumed with a time stamp and the
        /// method reports success.
        /// </summary>
        public bool TryStep(CorStepContext stepContext, bool isInto)
        {
            myLogger.Trace($"Trying to step ({nameof(isInto)} = {isInto})");
            
            // The default only feeds the trace lines below; the null check that follows decides
            // which range is actually used.
            var sequencePointRange = stepContext.SequencePointRange ?? default;
            myLogger.Trace($"Current sequence point: {sequencePointRange.StartOffset}, {sequencePointRange.EndOffset}");
            myLogger.Trace($"Current method: {stepContext.Method}");

            if (stepContext.SequencePointRange != null)
            {
                stepContext.Stepper.StepRange(isInto, new[]
                {
                    sequencePointRange.ToCorStepRange()
                });
            }
            else
            {
                myLogger.Trace("Unable to evaluate step range.");
                stepContext.Stepper.StepRange(isInto, Array.Empty<COR_DEBUG_STEP_RANGE>());
            }
            mySession.ThreadsManager.ContinueWithTimeStamp();
            return true;
        }

        public StepHandleResult TryStepComplete(CorAfterStepState state, ThreadSteppingState initialSteppingState)
        {
            myLogger.Trace("Trying to handle step complete event");
            myLogger.Trace($"Current state: Method = {state.Method}");
            var stepReason = state.StepReason;
            // STEP_CALL is treated as the step-over case by every branch below that tests
            // isStepOver.
            var isStepOver = stepReason == CorDebugStepReason.STEP_CALL;
            var corDebugFrame = state.Frame;
            if (corDebugFrame == null)
            {
                // Without a frame, mixed-mode sessions simply stop here, while managed-only
                // sessions throw.
                return mySession.IsMixedMode ? StepHandleResult.ContinueBreaking : throw new InvalidOperationException("corDebugFrame is null");
            }
            var frameModule = corDebugFrame.GetFunction().GetModule();
            var moduleInfo = mySession.AppDomainsManager.TryGetModuleInfo(frameModule);

            // External source symbols are used only for STEP_RETURN or STEP_CALL with external
            // source debug on; for example, STEP_CALL with the option off uses plain sequence
            // points.
            var symbolsType = GetSymbolsTypeForStep(mySession.Options.EnableExternalSourceDebug, stepReason);
            var sequencePoint = FrameUtil.GetSequencePoint(corDebugFrame, moduleInfo?.Symbols, symbolsType, false);
            if (sequencePoint == null)
            {
                // step anywhere until we can get valid sequence point
                myLogger.Trace("Can't get sequence point for current frame");
                var methodSpec = corDebugFrame.GetFunction().GetMethodInfo(mySession);
                // The lifted comparison is false when the method spec or method is null, so that
                // case falls through to step over. Methods that list implemented methods get an
                // automatic step into.
                if (methodSpec?.Method?.ImplementedMethods.Count > 0)
                {
                    myLogger.Trace($"There're several implemented methods:{Environment.NewLine}{string.Join(Environment.NewLine, methodSpec.Method.ImplementedMethods)}");

                    myLogger.Trace("Doing auto step into");
                    return StepHandleResult.StepInto;
                }

                myLogger.Trace("Failed to find an appropriate sequence point, step over");
                return StepHandleResult.StepOver;
            }

            // The step goes out at once only on STEP_CALL, and only for property or operator
            // methods when the step-over option is on or the method is compiler generated.
            if (((mySession.Options.StepOverPropertiesAndOperators || state.MethodInfo?.IsCompilerGenerated() == true) && state.MethodInfo?.IsPropertyOrOperatorMethod() == true) && isStepOver)
            {
                myLogger.Trace("StepOverPropertiesAndOperators, or is compiler generated method or property, step out");
                return StepHandleResult.StepOut;
            }

            if (!sequencePoint.Document.URL.ExistsFile)
            {
                if (sequencePoint.Document.Origin != DebugDataOrigin.NONE)
                {
                    if (!isStepOver)
                        return StepHandleResult.StepOut;

                    return StepHandleResult.StepInto; // Step into the synthetic method(or inferred compiler generated method).
                }

                if (!mySession.Options.EnableExternalSourceDebug)
                {
                    myLogger.Trace($"Current location doesn't exist: {sequencePoint.Document.URL}, ignoring missing source file locations and external source debug is disabled");

                    if (!isStepOver)
                        return StepHandleResult.StepOut;

                    return StepHandleResult.StepInto; // Step into the synthetic method(or inferred compiler generated method).
                }

                // With no module info this fallback is skipped and the hidden check decides.
                if (moduleInfo != null && !((IReadonlyModuleSymbols) moduleInfo.Symbols).DecompiledSourcesEnabled())
                {
                    var nonExternalSourceSeqPoint = FrameUtil.GetSequencePoint(corDebugFrame, moduleInfo.Symbols, SymbolsSourceType.NoExternalSourceDebug, false);
                    if (nonExternalSourceSeqPoint == null || !nonExternalSourceSeqPoint.Document.URL.ExistsFile)
                    {
                        if (!isStepOver)
                            return StepHandleResult.StepOut;

                        return StepHandleResult.StepInto; // Step into the synthetic method(or inferred compiler generated method).
                    }
                }
            }

            // skip hidden sequence points
            if (sequencePoint.IsHidden)
            {
                myLogger.Trace("Stepping over hidden sequence points");
                return StepHandleResult.StepOver;
            }

            // A visible sequence point whose file exists, or one the external source rules above
            // let through, ends the step here.
            return StepHandleResult.ContinueBreaking;
        }

        /// <summary>
        /// Declines step out by returning false.
        /// </summary>
        public bool TryStepOut(CorStepContext context)
        {
            return false;
        }

        private SymbolsSourceType GetSymbolsTypeForStep(bool isExternalSourceDebugEnabled, CorDebugStepReason stepReason)
        {
            var isIntoOrOver = stepReason == CorDebugStepReason.STEP_RETURN || stepReason == CorDebugStepReason.STEP_CALL;
            if (isIntoOrOver && isExternalSourceDebugEnabled)
                return SymbolsSourceType.ExternalSourceDebug;

            return SymbolsSourceType.SequencePoints;
        }
    }
}
