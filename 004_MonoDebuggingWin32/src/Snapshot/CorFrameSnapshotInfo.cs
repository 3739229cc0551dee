/*
 * Immutable records of a stack frame's identity and captured state, with one class per kind of
 * runtime frame: IL frames (locals, arguments, this and, for the generic-capable variant, type
 * parameters), native frames and internal frames. The shared base holds the function, its metadata
 * token and the frame type, and each subclass adds the data its kind exposes. Equality is layered:
 * the base requires identical runtime types and matching function, token and frame type. Each
 * override calls base.Equals first and then adds its own kind-specific key.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Snapshot
{
    public abstract class CorFrameSnapshotInfo : IEquatable<CorFrameSnapshotInfo>
    {
        protected CorFrameSnapshotInfo(
            [CanBeNull] ICorDebugFunction function,
            uint functionToken,
            ICorDebugFrameEx.CorFrameType frameType)
        {
            Function = function;
            FunctionToken = functionToken;
            FrameType = frameType;
        }

        [CanBeNull]
        public ICorDebugFunction Function { get; }

        public uint FunctionToken { get; }

        public ICorDebugFrameEx.CorFrameType FrameType { get; }

        /// <summary>
        /// The GetType check makes objects of different subclasses unequal even when the shared
        /// fields match. Function is compared with object.Equals, so two null functions count as a
        /// match.
        /// </summary>
        public virtual bool Equals(CorFrameSnapshotInfo other)
        {
            return other != null
                   && GetType() == other.GetType()
                   && Equals(Function, other.Function)
                   && FunctionToken == other.FunctionToken
                   && FrameType == other.FrameType;
        }
    }

    /// <summary>
    /// Captured values are held as SnapshotValueInfo arrays. The IP mapping is nullable and is
    /// stored as the Safe getter returned it.
    /// </summary>
    public class CorIlFrameSnapshotInfo : CorFrameSnapshotInfo
    {
        public CorIlFrameSnapshotInfo(
            IpAndMappingResult? ipAndMappingResult,
            SnapshotValueInfo[] locals,
            SnapshotValueInfo[] arguments,
            SnapshotValueInfo thisValue,
            ICorDebugFunction function,
            uint functionToken,
            ICorDebugFrameEx.CorFrameType frameType) : base(function, functionToken, frameType)
        {
            IPAndMappingResult = ipAndMappingResult;
            Locals = locals;
            Arguments = arguments;
            ThisValue = thisValue;
        }

        public IpAndMappingResult? IPAndMappingResult { get; }

        public SnapshotValueInfo[] Locals { get; }

        public SnapshotValueInfo[] Arguments { get; }

        public SnapshotValueInfo ThisValue { get; }

        /// <summary>
        /// Only the IP mapping joins the comparison; Locals, Arguments and ThisValue take no part,
        /// so two snapshots at the same location with different values are equal. object.Equals on
        /// the nullable mapping treats two nulls as equal.
        /// </summary>
        public override bool Equals(CorFrameSnapshotInfo other)
        {
            return base.Equals(other) && other is CorIlFrameSnapshotInfo otherIlFrame && Equals(IPAndMappingResult, otherIlFrame.IPAndMappingResult);
        }
    }

    /// <summary>
    /// Adds the method's type parameters. It has no Equals override, so TypeParameters are not
    /// compared, but the base type check still keeps it unequal to a plain CorIlFrameSnapshotInfo.
    /// </summary>
    public class CorIlFrame2SnapshotInfo : CorIlFrameSnapshotInfo
    {
        public CorIlFrame2SnapshotInfo(
            [NotNull] IList<ICorDebugType> typeParameters,
            IpAndMappingResult? ipAndMappingResult,
            SnapshotValueInfo[] locals,
            SnapshotValueInfo[] arguments,
            SnapshotValueInfo thisValue,
            ICorDebugFunction function,
            uint functionToken,
            ICorDebugFrameEx.CorFrameType frameType) : base(ipAndMappingResult, locals, arguments, thisValue, function, functionToken, frameType)
        {
            TypeParameters = typeParameters;
        }

        [NotNull]
        public IList<ICorDebugType> TypeParameters { get; }
    }

    public class CorNativeFrameSnapshotInfo : CorFrameSnapshotInfo
    {
        public CorNativeFrameSnapshotInfo(
            uint ip,
            ICorDebugFunction function,
            uint functionToken,
            ICorDebugFrameEx.CorFrameType frameType) : base(function, functionToken, frameType)
        {
            IP = ip;
        }

        public uint IP { get; }

        /// <summary>
        /// Native snapshots must also match on the recorded instruction pointer.
        /// </summary>
        public override bool Equals(CorFrameSnapshotInfo other)
        {
            return base.Equals(other) && other is CorNativeFrameSnapshotInfo otherNativeFrame && IP == otherNativeFrame.IP;
        }
    }

    public class CorInternalFrameSnapshotInfo : CorFrameSnapshotInfo
    {
        public CorInternalFrameSnapshotInfo(
            CorDebugInternalFrameType internalFrameType,
            ICorDebugFunction function,
            uint functionToken,
            ICorDebugFrameEx.CorFrameType frameType) : base(function, functionToken, frameType)
        {
            InternalFrameType = internalFrameType;
        }

        public CorDebugInternalFrameType InternalFrameType { get; }

        /// <summary>
        /// Internal snapshots must also match on the kind of internal frame.
        /// </summary>
        public override bool Equals(CorFrameSnapshotInfo other)
        {
            return base.Equals(other)
                   && other is CorInternalFrameSnapshotInfo corInternalFrameSnapshotInfo
                   && InternalFrameType == corInternalFrameSnapshotInfo.InternalFrameType;
        }
    }
}
