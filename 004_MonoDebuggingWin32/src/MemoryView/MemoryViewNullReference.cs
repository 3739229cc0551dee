using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.MemoryView
{
    /// <summary>
    /// Represents null debug references - references which have their value
    /// as zero address.
    /// </summary>
    public class MemoryViewNullReference : MemoryViewBaseReference
    {
        /// <summary>
        /// Creates a new instance of null reference.
        /// </summary>
        /// <param name="address">
        /// The base address of the reference - value of the base address.
        /// </param>
        /// <param name="name">
        /// Name property for object value. Null if the element is an array element
        /// and its parent has ObjectValueFlags.Array
        /// </param>
        public MemoryViewNullReference(ulong address, string name, IObjectValueSource<CorEvaluationContext> parentSource,
            CorEvaluationContext context, CorObjectAdaptor adaptor, ICorDebugProcess5 process, COR_TYPEID typeId, COR_TYPE_LAYOUT layout, ulong objectSize)
            : base(address, name, parentSource, context, adaptor, process, typeId, layout, objectSize)
        {

        }

        /// <inheritdoc />
        public override string GetPresentationValue()
        {
            return "null";
        }

        /// <inheritdoc />
        public override ObjectValue GetValue(ObjectPath path, IEvaluationOptions options)
        {
            // Name is kept as given, so the node carries the field or index name together with the
            // declared type.
            return ObjectValue.CreateNullObject(this, Name, TypeName, ObjectValueFlags.None);
        }

        /// <inheritdoc />
        protected override ObjectValue[] OnGetChildren(ObjectPath path, int index, int count, CorEvaluationContext context)
        {
            // A null value has no children.
            return new ObjectValue[0];
        }
    }
}
