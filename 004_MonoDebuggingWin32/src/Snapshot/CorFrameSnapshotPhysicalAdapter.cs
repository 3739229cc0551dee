/*
 * Supplies the this value for frames rebuilt from snapshots. Instead of reading a live object, it
 * turns the recorded this entry into a value reference that only describes the value and cannot be
 * evaluated. All other adapter behaviour comes from CorFramePhysicalAdapter.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32.Snapshot
{
    public class CorFrameSnapshotPhysicalAdapter : CorFramePhysicalAdapter
    {
        private static readonly ILogger ourLogger = Logger.GetLogger<CorFrameSnapshotPhysicalAdapter>();

        public CorFrameSnapshotPhysicalAdapter(
            IStackFrame<ICorFrame> frame,
            IValueServicesFacade<ICorValue> valueServicesFacade,
            CorDebuggerSession session) : base(frame, valueServicesFacade, session)
        {
        }

        public override IValueReference<ICorValue> GetThis()
        {
            // Any other frame type is logged as an error and handed to the base adapter's GetThis.
            if (!(myFrame.Frame is CorExceptionFrame corExceptionFrame))
            {
                ourLogger.Error("Frame is expected to be instance of CorExceptionFrame");
                
                return base.GetThis();
            }
            
            var snapshotValueInfo = corExceptionFrame.SnapshotInfo?.ThisValue;
            
            // A missing snapshot or a missing this entry yields null instead of a reference.
            return snapshotValueInfo != null ? CreateInvalidValueReference(snapshotValueInfo, myFrame) : null;
        }

        /// <summary>
        /// Copies name, origin, flags and declared type from the recorded entry, and takes the app
        /// domain id and type universe from the frame. The frame must also implement the client
        /// IStackFrame, or the casts throw.
        /// </summary>
        public static IValueReference<ICorValue> CreateInvalidValueReference(
            [NotNull] SnapshotValueInfo snapshotValueInfo,
            [NotNull] IStackFrame<ICorFrame> frame)
        {
            return new UnreachableSnapshotValueReference(
                snapshotValueInfo.Name,
                frame,
                snapshotValueInfo.OriginKind,
                snapshotValueInfo.DefaultFlags,
                snapshotValueInfo.DeclaredType,
                ((Client.CallStacks.IStackFrame) frame).GetAppDomainId(),
                ((Client.CallStacks.IStackFrame) frame).DebuggerSession.TypeUniverse);
        }
    }
}
