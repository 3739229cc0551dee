/*
 * Compiles debugger expressions for a stack frame. CanCompile says whether the frame is supported.
 * Each compile method turns an expression string into an ICompilationResult, one for a method
 * context and the other as a display string for a type.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  public interface IDebuggerExpressionCompiler
  {
    bool CanCompile(IStackFrame frame);
    ICompilationResult CompileExpression(
      IStackFrame frame,
      [NotNull]MethodInfoForCompilation methodInfoForCompilation, string exp,
      IEvaluationOptions options);

    ICompilationResult CompileDisplayString(
      IStackFrame frame,
      [NotNull]TypeInfoForCompilation typeInfoForCompilation, string exp,
      IEvaluationOptions options);
  }
}
