/*
 * Tells the stepper to skip frames whose method is declared on a System.Tuple or System.ValueTuple
 * type. Matching is by fully qualified name against a fixed set that includes the generic arity
 * forms. Frames that are not Cor frames are never skipped.
 */
using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    [DebuggerSessionComponent(typeof(CorDebuggerType))]
    public class TupleFrameFilter : Client.Steppers.IFrameFilter
    {
        /// <summary>
        /// Entries must equal FullyQualifiedName exactly, including the backtick arity suffix.
        /// </summary>
        private static readonly HashSet<string> ourSkipTypes = new HashSet<string>()
        {
            "System.Tuple",
            "System.Tuple`1",
            "System.Tuple`8",
            "System.Tuple`2",
            "System.Tuple`3",
            "System.Tuple`4",
            "System.Tuple`5",
            "System.Tuple`6",
            "System.Tuple`7",
            "System.ValueTuple",
            "System.ValueTuple`1",
            "System.ValueTuple`8",
            "System.ValueTuple`2",
            "System.ValueTuple`3",
            "System.ValueTuple`4",
            "System.ValueTuple`5",
            "System.ValueTuple`6",
            "System.ValueTuple`7"
        };

        private CorDebuggerSession mySession;

        public TupleFrameFilter(CorDebuggerSession session)
        {
            mySession = session;
        }

        public bool SkipFrame(IStackFrame frame)
        {
            Backend.CallStacks.IStackFrame<ICorFrame> corFrame =  frame as Backend.CallStacks.IStackFrame<ICorFrame>;
            if (corFrame == null)
                return false;
            ICorFrame corFrameFrame = corFrame.Frame;
            // If no metadata method is found the name is null; HashSet.Contains(null) then returns
            // false, so the frame is kept.
            var declaringTypeQualifiedName = ((IMetadataTypeMember) CorMetadataUtil.GetMetadataMethod(mySession, corFrameFrame))?.DeclaringType.FullyQualifiedName;
            return ourSkipTypes.Contains(declaringTypeQualifiedName);
        }
    }
}
