using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.MemoryView
{
    /// <summary>
    /// Reference class to reference types with element type set to one of the base .NET types.
    /// </summary>
    public class MemoryViewArrayReference : MemoryViewBaseReference
    {
        /// <summary>
        /// Array element group with all the meta-information about the array - metadata,
        /// array size, all elements must be strictly specified in type.
        /// </summary>
        private readonly MemoryViewArrayElementGroup arrayElementGroup;

        /// <summary>
        /// Number of ranks.
        /// </summary>
        private readonly int[] ranks;

        /// <summary>
        /// Default constructor for array reference - used for base .NET types arrays processing.
        /// Obtains element type metadata - through ICorDebug API. Then this type will be used
        /// to request memory for the array and parse it.
        /// </summary>
        /// <param name="address">
        /// Address of the array in process memory.
        /// </param>
        /// <param name="name">
        /// Name for the array object value.
        /// </param>
        /// <param name="parentSource">
        /// Parent element for this reference - to support object value tree hierarchy.
        /// </param>
        /// <param name="context">
        /// Evaluation context for this debugging session.
        /// </param>
        /// <param name="adaptor">
        /// Object value adaptor, which controls subprocess which are called out of this class.
        /// </param>
        /// <param name="process">
        /// COM-interop metadata about current process.
        /// </param>
        /// <param name="typeId">
        /// COM-interop metadata about this array type.
        /// </param>
        /// <param name="layout">
        /// COM-interop metadata about this array layout.
        /// </param>
        /// <param name="objectSize">
        /// Number of bytes for the array object.
        /// </param>
        public MemoryViewArrayReference(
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
            // The array layout supplies the count, rank and first-element offsets used below; a
            // failed call is asserted rather than leaving the layout unset.
            COR_ARRAY_LAYOUT arrayLayout;
            HResultsEx.AssertSucceeded(process.GetArrayLayout(typeId, out arrayLayout), "ArrayLayout fail");

            ICorDebugType elementType;
            HResultsEx.AssertSucceeded(process.GetTypeForTypeID(arrayLayout.componentID, out elementType),
                                       "GetTypeForTypeID failed");

            // The rank count and the count field are taken from the layout and from memory at the
            // array's own address, so the base constructor must have set Address before this runs.
            var ranksNumber = (int)arrayLayout.numRanks;
            var count = ReadUintParameterAtAddress(arrayLayout.countOffset);

            ranks = new int[ranksNumber];

            // Each rank length sits rankSize bytes after the previous one, starting at rankOffset;
            // with rankOffset 16 and rankSize 4, rank 1 is read at offset 20.
            for (var i = 0; i < ranksNumber; i++)
            {
                // Each rank length is read as an unsigned 32-bit value and cast to int, so the
                // element group can compare indices against it directly.
                ranks[i] = (int)ReadUintParameterAtAddress(arrayLayout.rankOffset + (i * arrayLayout.rankSize));
            }

            var elementSize = arrayLayout.elementSize;
            var offset = (ulong)arrayLayout.firstElementOffset;
            var corElementType = arrayLayout.componentType;
            var componentId = arrayLayout.componentID;
            COR_TYPE_LAYOUT elementLayout;
            HResultsEx.AssertSucceeded(
                process.GetTypeLayout(componentId, out elementLayout),
                "GetTypeLayout failed");

            // Elements start firstElementOffset bytes past the array address, so the group
            // receives that absolute address and never needs the array header again.
            arrayElementGroup = new MemoryViewArrayElementGroup(
                adaptor, context, (IDebuggerHierarchicalObject)parentSource,
                ranks, elementType, elementSize, address + offset,
                corElementType, componentId,
                count,
                elementLayout, process);
        }

        /// <inheritdoc />
        public override string GetPresentationValue()
        {
            return arrayElementGroup.GetPresentationName();
        }

        /// <inheritdoc />
        public override ObjectValue GetValue(ObjectPath path, IEvaluationOptions options)
        {
            // The ranks array is passed as the dimensions of the array value, so the tree shows
            // one level per rank.
            return ObjectValue.CreateArray(this, ObjectPath.CreatePath(this), TypeName, ranks, ObjectValueFlags.Array, null);
        }

        /// <inheritdoc />
        protected override ObjectValue[] OnGetChildren(
            ObjectPath path,
            int index,
            int count,
            CorEvaluationContext context)
        {
            // Paging and index naming of children are delegated to the element group, which reads
            // only the requested range.
            return arrayElementGroup.GetChildren(path, index, count, context.Options);
        }
    }
}
