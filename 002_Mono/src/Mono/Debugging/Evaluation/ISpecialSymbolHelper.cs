/*
 * Classifies debugger types, fields and locals as compiler-generated artifacts (closure
 * references, backing fields, hoisted 'this', temporaries) and reads their names; only the
 * hoisted-local lookup needs the evaluation context.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The type parameters are contravariant, so a helper written for base types can be used where
  /// more derived types are expected.
  /// </summary>
  public interface ISpecialSymbolHelper<in TContext, in TDebuggerType, in TDebuggerField, in TDebuggerLocal>
    where TContext : EvaluationContext
  {
    bool IsClosureReferenceField(TDebuggerField field);
    bool IsClosureReferenceLocal(TDebuggerLocal local);
    bool IsCompilerGeneratedBackingField(TDebuggerField field);
    bool IsGeneratedTemporaryLocal(TDebuggerLocal local);
    bool IsGeneratedType(TDebuggerType type);
    bool IsHoistedThisReference(TDebuggerField field);
    string GetNameFromGeneratedType(TDebuggerType type);
    bool GetHoistedLocalFieldName(TDebuggerField field, TContext ctx, out string localName);
    bool IsPublicType(TDebuggerType type);
    string GetTypeName(TDebuggerType type);
    string GetFieldName(TDebuggerField field);
    string GetLocalName(TDebuggerLocal local);
  }
}
