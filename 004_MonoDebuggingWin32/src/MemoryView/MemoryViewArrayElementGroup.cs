/*
 * Presents the elements of a debuggee array by reading them straight from process memory, without
 * evaluating code in the target. Multi-dimensional indices are turned into a flat row-major
 * element number, which is scaled by the element size and added to the first element's address.
 * MemoryViewReferenceUtils then builds a reference for that address, and the reference yields the
 * ObjectValue. Child groups, whether for an index range or an index prefix, get the same element
 * metadata, dimensions and first element address, so every level addresses the same block of
 * memory. Values can only be read: the setters and raw-value access throw.
 */
using System;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Win32.MemoryView
{
    /// <summary>
    /// Array element group for arrays formed from memory view.
    /// </summary>
    internal class MemoryViewArrayElementGroup : ArrayElementGroupBase<CorEvaluationContext, ICorDebugType, ICorValue>
    {
        /// <summary>
        /// Type of the array items.
        /// </summary>
        private readonly ICorDebugType elementType;

        /// <summary>
        /// Corresponding value of array item type. 
        /// </summary>
        private readonly CorElementType corElementType;

        /// <summary>
        /// Size of the single item in the array.
        /// </summary>
        private readonly int elementSize;

        /// <summary>
        /// Address of the first element of this array.
        /// Same as the Layout.firstElementOffset + array address.
        /// </summary>
        private readonly ulong firstElementAddress;

        /// <summary>
        /// COM-interop type identifier for item type.
        /// </summary>
        private readonly COR_TYPEID elementTypeId;

        /// <summary>
        /// Number of elements in the array.
        /// </summary>
        private readonly uint size;

        /// <summary>
        /// COM-interop type layout for item type.
        /// </summary>
        private readonly COR_TYPE_LAYOUT elementLayout;

        /// <summary>
        /// COM-interop process metadata.
        /// </summary>
        private readonly ICorDebugProcess5 process;

        /// <summary>
        /// Adapter used to extend the functionality of this debugger.
        /// </summary>
        private readonly CorObjectAdaptor adaptor;

        /// <summary>
        /// Number of ranks in the multi nested array.
        /// </summary>
        private readonly int ranksNumber;

        /// <summary>
        /// Creates new instance of array element group for a memory view array.
        /// </summary>
        public MemoryViewArrayElementGroup(
              CorObjectAdaptor adapter,
              CorEvaluationContext context,
              IDebuggerHierarchicalObject parentSource,
              int[] ranks,
              ICorDebugType elementType,
              int elementSize,
              ulong firstElementAddress,
              CorElementType corElementType,
              COR_TYPEID elementTypeId,
              uint size,
              COR_TYPE_LAYOUT elementLayout,
              ICorDebugProcess5 process)
            : this(adapter, context, new int[0], parentSource, ranks,
                  elementType, elementSize, firstElementAddress,
                  corElementType, elementTypeId, size,
                  elementLayout, process)
        {
        
        }

        /// <summary>
        /// Creates new instance of array element group for a memory view array.
        /// </summary>
        public MemoryViewArrayElementGroup(
            CorObjectAdaptor adapter,
            CorEvaluationContext context,
            int[] baseIndices,
            IDebuggerHierarchicalObject parentSource,
            int[] ranks,
            ICorDebugType elementType,
            int elementSize,
            ulong firstElementAddress,
            CorElementType corElementType,
            COR_TYPEID elementTypeId,
            uint size,
            COR_TYPE_LAYOUT elementLayout,
            ICorDebugProcess5 process)
            : this(adapter, context,
                    baseIndices, 0, -1,
                    parentSource, ranks,
                    elementType, elementSize,
                    firstElementAddress, corElementType, elementTypeId, size,
                    elementLayout, process)
        {

        }

        /// <summary>
        /// Creates new instance of array element group for a memory view array.
        /// </summary>
        public MemoryViewArrayElementGroup(
            CorObjectAdaptor adapter,
            CorEvaluationContext context,
            int[] baseIndices,
            int firstIndex, int lastIndex,
            IDebuggerHierarchicalObject parentSource,
            int[] ranks,
            ICorDebugType elementType,
            int elementSize,
            ulong firstElementAddress,
            CorElementType corElementType,
            COR_TYPEID elementTypeId,
            uint size,
            COR_TYPE_LAYOUT elementLayout,
            ICorDebugProcess5 process)
            : base(adapter, context, ranks,
                    baseIndices,
                    firstIndex, lastIndex, parentSource)
        {
            this.adaptor = adapter;
            this.elementType = elementType;
            this.elementSize = elementSize;
            this.firstElementAddress = firstElementAddress;
            this.corElementType = corElementType;
            this.elementTypeId = elementTypeId;
            this.size = size;
            this.elementLayout = elementLayout;
            this.process = process;
            // ranksNumber mirrors dimensions.Length, which GetLowerBounds and CheckIndicesValidity
            // use as the expected index count.
            this.ranksNumber = dimensions.Length;
        }

        /// <summary>
        /// Builds the group for the index range from..to under baseIndices. Only the indices and
        /// range change, so the child computes addresses exactly as this group does.
        /// </summary>
        protected override ArrayElementGroupBase<CorEvaluationContext, ICorDebugType, ICorValue> GetChildArrayElementGroup(
            IObjectValueAdaptor<CorEvaluationContext, ICorDebugType, ICorValue> adapter,
            CorEvaluationContext cctx,
            int[] baseIndices,
            int from,
            int to,
            IDebuggerHierarchicalObject parentSource)
        {
            // The stored adaptor is passed on rather than the interface-typed parameter, because
            // the constructors need a CorObjectAdaptor.
            return new MemoryViewArrayElementGroup(adaptor, cctx, baseIndices, from, to, parentSource, dimensions,
                elementType, elementSize, firstElementAddress, corElementType, elementTypeId, size,
                elementLayout, process);
        }

        /// <summary>
        /// Builds the group for a fixed index prefix. The two-index constructor is used here, so
        /// the child's range is 0 and -1.
        /// </summary>
        protected override ArrayElementGroupBase<CorEvaluationContext, ICorDebugType, ICorValue> GetChildArrayElementGroup(
            IObjectValueAdaptor<CorEvaluationContext, ICorDebugType, ICorValue> adaptor,
            CorEvaluationContext cctx,
            int[] currentIndex,
            IDebuggerHierarchicalObject parentSource)
        {
            // this.adaptor is named explicitly because the parameter shadows the field.
            return new MemoryViewArrayElementGroup(this.adaptor, cctx, currentIndex, parentSource, dimensions,
                elementType, elementSize, firstElementAddress, corElementType, elementTypeId, size,
                elementLayout, process);
        }

        protected override int[] GetLowerBounds()
        {
            // All lower bounds are zero, matching CheckIndicesValidity (index >= 0) and
            // CountElementOffset, which takes each index as an offset from zero.
            return new int[ranksNumber];
        }

        /// <inheritdoc />
        public override ObjectValue GetValue(ObjectPath path, IEvaluationOptions options)
        {
            // The path's last name is both parsed into indices and reused as the element's display
            // name.
            var indices = ArrayValueUtil.StringToIndices(path.LastName);
            return GetObjectAtIndex(indices, path.LastName);
        }

        private ObjectValue GetObjectAtIndex(int[] indices, string name)
        {
            // Validation runs before the offset is computed, so an out-of-range index throws
            // instead of reading memory outside the array.
            CheckIndicesValidity(indices);
            var countElementOffset = CountElementOffset(indices);
            return GetObjectAtOffset(countElementOffset, name);
        }

        private ObjectValue GetObjectAtOffset(ulong countElementOffset, string name)
        {
            // The product is computed in ulong, so large offsets cannot overflow int. For example,
            // element number 9 with a 4-byte element lies 36 bytes past firstElementAddress.
            var address = firstElementAddress + ((ulong)elementSize * countElementOffset);
            // For reference element types, the slot at this address holds a pointer, which the
            // utility follows. A zero pointer becomes a null reference.
            var memoryViewItem = MemoryViewReferenceUtils.GetMemoryViewReference(
                address,
                corElementType, elementTypeId, elementLayout,
                name,
                this, Context, adaptor, process);
            return memoryViewItem.GetValue(ObjectPath.CreatePath(memoryViewItem), context.Options);
        }

        /// <inheritdoc />
        protected override ObjectValue[] GetObjectValuesFromRange(CorEvaluationContext cctx,
            int[] currentIndex, int offset, int count, ObjectPath newPath)
        {
            // Returns count consecutive elements starting at currentIndex. This works because the
            // last index varies fastest in the flat layout, so element number offset + i is the
            // element whose last index is larger by i.
            var values = new System.Collections.Generic.List<ObjectValue>();
            var countElementOffset = CountElementOffset(currentIndex);
            // The copy is incremented to name each element, which leaves the caller's currentIndex
            // array unchanged.
            var currentIndicesForName = new int[currentIndex.Length];

            Array.Copy(currentIndex, currentIndicesForName, currentIndex.Length);
            for (var i = 0; i < count; i++)
            {
                values.Add(GetObjectAtOffset(countElementOffset + (ulong)i, ArrayValueUtil.IndicesToPresentationString(currentIndicesForName)));
                // Only the last index advances, keeping each name in step with the flat offset
                // used for that element.
                currentIndicesForName[currentIndicesForName.Length - 1]++;
            }

            return values.ToArray();
        }

        /// <inheritdoc />
        protected override ObjectValue[] OnGetArrayAdapterChildren(
            CorEvaluationContext ctx,
            int[] idx,
            int firstItemIndex,
            int count,
            string arrayIndexPart)
        {
            var values = new System.Collections.Generic.List<ObjectValue>();
            // idx is copied for the same reason as in GetObjectValuesFromRange: names are advanced
            // without touching the caller's array.
            var currentIndicesForName = new int[idx.Length];
            Array.Copy(idx, currentIndicesForName, idx.Length);
            // The row's flat offset comes from idx, without its last index; firstItemIndex counts
            // within that row.
            var rowElementOffset = CountElementOffset(idx) - (ulong)idx[idx.Length - 1];
            // Example with dimensions [3,4] and idx [2,1]: CountElementOffset gives 9, minus 1
            // leaves 8, the start of row 2. With firstItemIndex 0, elements 8 through 8 + count -
            // 1 are read.
            for (var i = 0; i < count; i++)
            {
                values.Add(GetObjectAtOffset(rowElementOffset + (ulong)(firstItemIndex + i), ArrayValueUtil.IndicesToPresentationString(currentIndicesForName)));
                currentIndicesForName[currentIndicesForName.Length - 1]++;
            }

            return values.ToArray();
        }

        /// <summary>
        /// Validates that indices correspond array dimensions. 
        /// </summary>
        /// <param name="indices">Represents offset array</param>
        /// <exception cref="IndexOutOfRangeException">Throws exception if array is invalid</exception>
        private void CheckIndicesValidity(int[] indices)
        {
            // Thrown when the index count differs from the array's rank, for example one index for
            // a two-dimensional array.
            if (indices.Length != ranksNumber)
            {
                throw new IndexOutOfRangeException(string.Format(
                    "Ranks number mismatch: expected value - {0}, actual - {1}",
                    ranksNumber, indices.Length));
            }

            for (var i = 0; i < indices.Length; i++)
            {
                // Each index must lie in [0, dimension) for its own dimension.
                if (indices[i] < 0 || indices[i] >= dimensions[i])
                {
                    throw new IndexOutOfRangeException(string.Format(
                        "Dimension {0} is out of range: actual value is {1} should be non-negative and less than {2}",
                        i, indices[i], dimensions[i]));
                }
            }
        }

        /// <summary>
        /// Computes the row-major element number, with the last index varying fastest. The loop
        /// walks from the last dimension to the first, and multiplier is the product of the
        /// dimensions already passed. Example: dimensions [3,4] and indices [2,1] give 1·1 + 2·4 =
        /// 9.
        /// </summary>
        private ulong CountElementOffset(int[] indices)
        {
            ulong offset = 0;
            ulong multiplier = 1;
            for (var i = indices.Length - 1; i >= 0; i--)
            {
                offset += (ulong)indices[i] * multiplier;
                // The multiplier is updated after the index is added, so each index is scaled only
                // by the sizes of the dimensions to its right.
                multiplier *= (ulong)dimensions[i];
            }

            return offset;
        }

        /// <inheritdoc />
        public override ValuePresentation SetValue(ObjectPath path, string value, IEvaluationOptions options)
        {
            // Array elements shown from raw memory cannot be edited, so assigning a value is
            // rejected.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override IRawValue GetRawValue(ObjectPath path, IEvaluationOptions options)
        {
            // No raw value is offered for memory-view elements.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override void SetRawValue(ObjectPath path, IRawValue value, IEvaluationOptions options)
        {
            // Raw writes are rejected, in the same way as SetValue.
            throw new NotSupportedException();
        }
    }
}
