/*
 * Stands in for a stack frame rebuilt from recorded snapshot data instead of a live runtime frame.
 * It keeps the function, frame type and IL offset given at construction, plus optional
 * CorIlFrameSnapshotInfo. Counts and type parameters come from that info. Every argument or local
 * read yields CorValueSnapshot.Instance, whose value access raises a not-available error. The
 * frame exposes no underlying ICorDebug frame and marks itself as an exception trace.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Snapshot
{
    public class CorExceptionFrame : ICorIlFrame2
    {
        /// <summary>
        /// Passed to IsJustMyCode so the Just My Code check uses the debug kind supplied at
        /// construction.
        /// </summary>
        private readonly DebugKind myDebugKind;
        private readonly ICorDebugFunction myFunction;
        private readonly ICorDebugFrameEx.CorFrameType myFrameType;
        private readonly uint myILOffset;

        /// <summary>
        /// Null when no snapshot was recorded, in which case the count methods report zero and type
        /// parameters come back as an empty list.
        /// </summary>
        [CanBeNull]
        public readonly CorIlFrameSnapshotInfo SnapshotInfo;

        public CorExceptionFrame(
            DebugKind debugKind,
            ICorDebugFunction function,
            ICorDebugFrameEx.CorFrameType frameType,
            uint ilOffset,
            [CanBeNull] CorIlFrameSnapshotInfo snapshotInfo)
        {
            myDebugKind = debugKind;
            myFunction = function;
            myFrameType = frameType;
            myILOffset = ilOffset;
            SnapshotInfo = snapshotInfo;
        }

        public bool Equals(ICorFrame other)
        {
            throw new System.NotImplementedException();
        }

        public ICorDebugFunction GetFunctionSafe()
        {
            return myFunction;
        }

        public ICorDebugFunction GetFunction()
        {
            return myFunction;
        }

        public uint GetFunctionTokenSafe()
        {
            return myFunction.GetToken();
        }

        public ICorDebugFrameEx.CorFrameType GetFrameType()
        {
            return myFrameType;
        }

        ICorDebugILFrame ICorIlFrame.GetCorDebugFrame()
        {
            return null;
        }

        /// <summary>
        /// The stored IL offset is reported as MAPPING_EXACT, here and in the Safe variant, which
        /// therefore never returns null.
        /// </summary>
        public IpAndMappingResult GetIPAndMappingResult()
        {
            return new IpAndMappingResult(myILOffset, CorDebugMappingResult.MAPPING_EXACT);
        }

        public IpAndMappingResult? GetIPAndMappingResultSafe()
        {
            return new IpAndMappingResult(myILOffset, CorDebugMappingResult.MAPPING_EXACT);
        }

        /// <summary>
        /// Counts come from the recorded arrays, so a null snapshot or null array yields 0.
        /// GetLocalVariable and GetArgument ignore the index and return the placeholder for any
        /// value.
        /// </summary>
        public uint GetLocalsCount()
        {
            return (uint) (SnapshotInfo?.Locals?.Length ?? 0);
        }

        public uint GetArgumentsCount()
        {
            return (uint) (SnapshotInfo?.Arguments?.Length ?? 0);
        }

        public ICorValue GetArgument(int argumentIndex)
        {
            return CorValueSnapshot.Instance;
        }

        /// <summary>
        /// Only CorIlFrame2SnapshotInfo carries type parameters; for a plain IL snapshot or null
        /// info a new empty list is built on each call.
        /// </summary>
        public IList<ICorDebugType> EnumerateTypeParameters()
        {
            return (SnapshotInfo as CorIlFrame2SnapshotInfo)?.TypeParameters ?? new List<ICorDebugType>();
        }

        public ICorValue GetLocalVariable(int index)
        {
            return CorValueSnapshot.Instance;
        }

        /// <summary>
        /// Both this method and the explicit ICorIlFrame member return null, so callers needing a
        /// real ICorDebug frame get none from a snapshot frame.
        /// </summary>
        public ICorDebugFrame GetCorDebugFrame()
        {
            return null;
        }

        public bool IsJustMyCodeFrame()
        {
            return myFunction.IsJustMyCode(myDebugKind);
        }

        public ICorFrame GetCallerSafe()
        {
            throw new System.NotImplementedException();
        }

        public bool IsExceptionTrace => true;
    }
}
