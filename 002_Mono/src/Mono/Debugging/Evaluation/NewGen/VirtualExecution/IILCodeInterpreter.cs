/*
 * Runs a method body by IL interpretation in three setups. The first uses a context method, the
 * second a this value in a type context, and the third explicit type and method generic arguments
 * plus argument values. The first two may return null.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  public interface IILCodeInterpreter<TValue>
  {
    [CanBeNull]
    TValue ExecuteMethod(IMetadataMethod metadataMethod, IMethodBody methodBody, IMetadataMethod contextMethod);
    [CanBeNull]
    TValue ExecuteMethodInTypeContext(IMetadataMethod metadataMethod, IMethodBody methodBody, TValue thisValue);
    TValue ExecuteInNormalContext(
      IMetadataMethod metadataMethod,
      IMethodBody methodBody,
      IMetadataType[] typeGenericArguments,
      IMetadataType[] methodGenericArguments,
      TValue[] arguments
      );
  }
}
