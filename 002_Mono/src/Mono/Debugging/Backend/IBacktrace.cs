/*
 * Declares the backend view of a call stack. Frames are addressed by index. Queries for locals,
 * parameters, `this`, the current exception, expression values, completion, disassembly and
 * validation each take a frame index, and most also take evaluation options.
 */
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Backend
{
    public interface IBacktrace: IDebuggerBackendObject
    {
        int FrameCount { get; }

        /// <summary>
        /// Fetches a range of frames between two indices.
        /// </summary>
        StackFrame[] GetStackFrames (int firstIndex, int lastIndex);

        ObjectValue[] GetLocalVariables(int frameIndex, IEvaluationOptions options);

        ObjectValue[] GetParameters(int frameIndex, IEvaluationOptions options);
        ObjectValue GetThisReference(int frameIndex, IEvaluationOptions options);
        ExceptionInfo GetException (int frameIndex, IEvaluationOptions options);
        
        ObjectValue[] GetAllLocals (int frameIndex, IEvaluationOptions options);

        ObjectValue[] GetExpressionValues (int frameIndex, string[] expressions, IEvaluationOptions options, SourceLocation location);

        CompletionData GetExpressionCompletionData (int frameIndex, string exp);

        AssemblyLine[] Disassemble (int frameIndex, int firstLine, int count);

        ValidationResult ValidateExpression(int frameIndex, string expression, IEvaluationOptions options, SourceLocation location);

        /// <summary>
        /// Rebuilds one frame by index. The flag controls whether debug info may be taken from the
        /// host.
        /// </summary>
        StackFrame RefreshStackFrame(int index, bool canGetDebugInfoFromHost);
    }
}
