/*
 * Gives a memory-view entry that does not interpret the memory behind it: it always presents the
 * text Unknown, returns an ObjectValue from ObjectValue.CreateUnknown, and has no children.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using DebuggerOptions = Mono.Debugging.Client.DebuggerOptions;


namespace Mono.Debugging.Win32.MemoryView
{
  public class MemoryViewUnknownReference : MemoryViewBaseReference
  {
    public MemoryViewUnknownReference(ulong address, string name, IObjectValueSource<CorEvaluationContext> parentSource, CorEvaluationContext context, CorObjectAdaptor adaptor, ICorDebugProcess5 process, COR_TYPEID typeId, COR_TYPE_LAYOUT layout, ulong objectSize) : base(address, name, parentSource, context, adaptor, process, typeId, layout, objectSize)
    {
    }

    public override string GetPresentationValue() => "Unknown";

    public override ObjectValue GetValue(ObjectPath path, DebuggerOptions.IEvaluationOptions options) => 
      ObjectValue.CreateUnknown(this, ObjectPath.CreatePath(this), TypeName, null);

    /// <summary>
    /// An empty array, so expanding the entry shows nothing and reads no memory.
    /// </summary>
    protected override ObjectValue[] OnGetChildren(ObjectPath path, int index, int count, CorEvaluationContext context) => new ObjectValue[] {};
  }
}
