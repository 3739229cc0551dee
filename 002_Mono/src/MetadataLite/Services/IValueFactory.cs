/*
 * Creates debugger values of type TValue inside a stack frame under fetch options. It can create
 * primitives, strings, decimals, byte arrays, single- and multi-dimensional arrays, null
 * references and objects made without running a constructor. TValue is covariant, so a factory for
 * a derived value type can stand in for one whose values are a base type.
 */
using JetBrains.Annotations;
using MetadataLite.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace MetadataLite.Services
{
  public interface IValueFactory<out TValue>
  {
    TValue CreatePrimitive(IStackFrame frame, IValueFetchOptions options, object value);
    TValue CreateString(IStackFrame frame, IValueFetchOptions options, string s);
    TValue CreateSzArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int length);
    TValue CreateMdArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int[] lengths, int[] lowerBounds);
    TValue CreateNullReference(IStackFrame frame, IValueFetchOptions options);
    /// <summary>
    /// Unlike the overload above, this one is told which type the null reference carries.
    /// </summary>
    TValue CreateNullReference(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type);
    TValue CreateObjectNoConstructor(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type);
    TValue CreateByteArray(IStackFrame frame, IValueFetchOptions options, byte[] values);

    TValue CreateDecimal(IStackFrame frame, IValueFetchOptions options, decimal d);
  }
}
