using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.MemoryView
{
    /// <summary>
    /// Reference for primitive .NET core types - such as integer, float, etc.
    /// </summary>
    public class MemoryViewPrimitiveReference : MemoryViewBaseReference
    {
        /// <summary>
        /// Holds base object value as string representation.
        /// </summary>
        private readonly string value;

        /// <summary>
        /// Creates new instance of a primitive reference, and populates the value.
        /// </summary>
        /// <inheritdoc />
        public MemoryViewPrimitiveReference(
            ulong address,
            string name,
            IObjectValueSource<CorEvaluationContext> parentSource,
            CorEvaluationContext context,
            CorObjectAdaptor adaptor,
            ICorDebugProcess5 process,
            COR_TYPEID typeId,
            COR_TYPE_LAYOUT layout,
            ulong objectSize)
            : base(address, name, parentSource, context, adaptor, process, typeId, layout, objectSize)
        {

            // The value is read once, when the reference is built, and turned into a string; later
            // changes in the debuggee are not reflected.
            value = ValueTypeUtils.GetValueByAddress(Session.CorProcess, Layout.type, Address).ToString();
        }

        /// <inheritdoc />
        public override string GetPresentationValue()
        {
            return value;
        }

        /// <inheritdoc />
        public override ObjectValue GetValue(ObjectPath path, IEvaluationOptions options)
        {
            // The raw presentation shows the value text unquoted, without further formatting.
            return ObjectValue.CreatePrimitive(this, ObjectPath.CreatePath(this),
                TypeName, new ValuePresentation(GetPresentationValue(), null, StringPresentationKind.Raw),
                ObjectValueFlags.Primitive);
        }

        /// <inheritdoc />
        protected override ObjectValue[] OnGetChildren(ObjectPath path, int index, int count, CorEvaluationContext context)
        {
            // Primitive values have no children.
            return new ObjectValue[0];
        }
    }
}
