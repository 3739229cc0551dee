/*
 * Captures a live stack frame as a CorFrameSnapshotInfo that can later back a snapshot frame. It
 * first reads the function, token and frame type shared by every kind, then picks the subclass by
 * testing the frame's interfaces. IL frames record their IP mapping and their rendered locals,
 * arguments and this; native frames record their IP; internal frames record their internal type.
 * Any other frame raises ArgumentException.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Snapshot
{
    public static class CorFrameSnapshotUtils
    {
        public static CorFrameSnapshotInfo CreateSnapshotInfo(
            this IStackFrame<ICorFrame> frame,
            IPresentationOptions presentationOptions)
        {
            var corDebugFrame = frame.Frame;
            var function = corDebugFrame.GetFunctionSafe();
            var functionToken = corDebugFrame.GetFunctionTokenSafe();
            var frameType = corDebugFrame.GetFrameType();

            // ICorIlFrame2 frames are also ICorIlFrame, so they enter this branch, and the
            // generic-capable case is split off inside it once the shared IL values are read.
            if (corDebugFrame is ICorIlFrame corIlFrame)
            {
                var ipAndMappingResult = corIlFrame.GetIPAndMappingResultSafe();

                // Values are read through the presentation options and materialized with ToArray,
                // so the snapshot holds arrays instead of deferred queries over the live frame.
                var locals = frame.GetLocalVariables2(presentationOptions)
                                  .Select(local => SnapshotValueInfo.CreateFrom(local))
                                  .ToArray();
                var arguments = frame.GetArguments2(presentationOptions)
                                     .Select(argument => SnapshotValueInfo.CreateFrom(argument))
                                     .ToArray();
                // The result of GetThis goes through the same SnapshotValueInfo conversion as the
                // locals and arguments.
                var thisValue = SnapshotValueInfo.CreateFrom(frame.GetThis(presentationOptions));

                if (corDebugFrame is ICorIlFrame2 corIlFrame2)
                {
                    var typeParameters = corIlFrame2.EnumerateTypeParameters();
                    return new CorIlFrame2SnapshotInfo(
                        typeParameters,
                        ipAndMappingResult,
                        locals,
                        arguments,
                        thisValue,
                        function,
                        functionToken,
                        frameType);
                }

                return new CorIlFrameSnapshotInfo(
                    ipAndMappingResult,
                    locals,
                    arguments,
                    thisValue,
                    function,
                    functionToken,
                    frameType);
            }

            if (corDebugFrame is ICorNativeFrame corNativeFrame)
            {
                var ip = corNativeFrame.GetIP();
                return new CorNativeFrameSnapshotInfo(ip, function, functionToken, frameType);
            }

            if (corDebugFrame is ICorInternalFrame corInternalFrame)
            {
                var internalFrameType = corInternalFrame.GetInternalFrameType();
                return new CorInternalFrameSnapshotInfo(internalFrameType, function, functionToken, frameType);
            }

            // The message names the type of the stack frame wrapper that was passed in, not of the
            // inner ICorFrame.
            throw new ArgumentException("Unknown type of ICorFrame: " + frame.GetType().Name);
        }
    }
}
