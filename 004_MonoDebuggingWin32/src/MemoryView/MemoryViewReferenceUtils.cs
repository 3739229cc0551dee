using System;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend;

namespace Mono.Debugging.Win32.MemoryView
{
    /// <summary>
    /// Memory view references 
    /// </summary>
    public static class MemoryViewReferenceUtils
    {
        /// <summary>
        /// Wraps set of controllable parameters for the memory view references
        /// - such as memory address, parent, display name for the object
        /// etc.
        /// </summary>
        /// <param name="address">
        /// Address of the element in process memory.
        /// </param>
        /// <param name="corElementType">
        /// Corresponding element type - setting meta-information and layout
        /// for this value object.
        /// </param>
        /// <param name="typeId">
        /// COM-interop identifier for value reference.
        /// </param>
        /// <param name="typeLayout">
        /// COM-interop type layout object.
        /// </param>
        /// <param name="name">
        /// Element name in the actual hierarchy - class field name or array item
        /// index.
        /// </param>
        /// <param name="parent">
        /// Parent source object for this value.
        /// </param>
        /// <param name="context">
        /// Debug session evaluation context - holds current thread and frame, timeouts for
        /// evaluation etc.
        /// </param>
        /// <param name="adaptor">
        /// Used to call outer-class procedures for debug processing.
        /// </param>
        /// <param name="process">
        /// COR debug process wrapper.
        /// </param>
        /// <param name="objectSize">
        /// Size of the object by address - used for not-enough-knowledge debugging - 
        /// like diagnostic objects.
        /// </param>
        /// <returns>
        /// Corresponding reference.
        /// </returns>
        public static MemoryViewBaseReference GetMemoryViewReference(
            ulong address,
            CorElementType corElementType,
            COR_TYPEID typeId,
            COR_TYPE_LAYOUT typeLayout,
            string name,
            IObjectValueSource<CorEvaluationContext> parent,
            CorEvaluationContext context,
            CorObjectAdaptor adaptor,
            ICorDebugProcess5 process,
            ulong objectSize = 0uL)
        {
            var value_address = address;
            // For reference types the address points to a slot holding a pointer, so the object
            // address is read from that slot first.
            if (!IsValueType(corElementType))
            {
                value_address = GetAddress(address, ((CorDebuggerSession)adaptor.Session).CorProcess);
                // A zero pointer keeps the declared type and becomes a null reference in the next
                // call.
                if (value_address > 0)
                {
                    // The type is taken again from the object itself, so a field declared as
                    // object shows the type it actually has.
                    HResultsEx.AssertSucceeded(process.GetTypeID(value_address, out typeId),
                                               "GetTypeID failed");
                    HResultsEx.AssertSucceeded(process.GetTypeLayout(typeId, out typeLayout),
                                               "GetTypeLayout failed");
                    // The element type is taken from the object's own layout, so a string or array
                    // stored in an object-typed slot is dispatched as such.
                    corElementType = typeLayout.type;
                    // A boxed value's data starts boxOffset bytes into its object, past the header.
                    if (IsValueType(corElementType))
                        value_address += typeLayout.boxOffset;
                }
            }

            return GetMemoryViewReferenceWithMemoryAddress(
                value_address,
                corElementType,
                typeId,
                typeLayout,
                name,
                parent,
                context,
                adaptor,
                process,
                objectSize);
        }

        public static MemoryViewBaseReference GetMemoryViewReferenceWithMemoryAddress(
            ulong address,
            CorElementType corElementType,
            COR_TYPEID typeId,
            COR_TYPE_LAYOUT typeLayout,
            string name,
            IObjectValueSource<CorEvaluationContext> parent,
            CorEvaluationContext context,
            CorObjectAdaptor adaptor,
            ICorDebugProcess5 process,
            ulong objectSize = 0uL)
        {
            // Address zero always yields a null reference, whatever the element type.
            if (address == 0)
            {
                return new MemoryViewNullReference(
                    address, name, parent, context, adaptor, process, typeId, typeLayout, objectSize);
            }

            switch (corElementType)
            {
                case CorElementType.ELEMENT_TYPE_BOOLEAN:
                case CorElementType.ELEMENT_TYPE_CHAR:
                case CorElementType.ELEMENT_TYPE_I1:
                case CorElementType.ELEMENT_TYPE_U1:
                case CorElementType.ELEMENT_TYPE_I2:
                case CorElementType.ELEMENT_TYPE_U2:
                case CorElementType.ELEMENT_TYPE_I4:
                case CorElementType.ELEMENT_TYPE_U4:
                case CorElementType.ELEMENT_TYPE_I8:
                case CorElementType.ELEMENT_TYPE_U8:
                case CorElementType.ELEMENT_TYPE_R4:
                case CorElementType.ELEMENT_TYPE_R8:
                case CorElementType.ELEMENT_TYPE_I:
                case CorElementType.ELEMENT_TYPE_U:
                    return new MemoryViewPrimitiveReference(
                        address, name, parent, context, adaptor, process, typeId, typeLayout, objectSize);

                // MemoryViewStringReference, MemoryViewVariableReference and
                // MemoryViewUnknownReference are created with the same arguments; their
                // constructors are not shown here.
                case CorElementType.ELEMENT_TYPE_STRING:
                    return new MemoryViewStringReference(
                        address, name, parent, context, adaptor, process, typeId, typeLayout, objectSize);

                case CorElementType.ELEMENT_TYPE_CLASS:
                case CorElementType.ELEMENT_TYPE_VALUETYPE:
                case CorElementType.ELEMENT_TYPE_OBJECT:
                    return new MemoryViewVariableReference(
                        context, adaptor, typeId, typeLayout, address, name, process, parent, objectSize);

                case CorElementType.ELEMENT_TYPE_ARRAY:
                case CorElementType.ELEMENT_TYPE_SZARRAY:
                    return new MemoryViewArrayReference(
                        address, name, parent, context, adaptor, process, typeId, typeLayout, objectSize);

                // These element types cannot be shown as values, so they get the address-only
                // presentation.
                case CorElementType.ELEMENT_TYPE_END:
                case CorElementType.ELEMENT_TYPE_VOID:
                case CorElementType.ELEMENT_TYPE_PTR:
                case CorElementType.ELEMENT_TYPE_BYREF:
                case CorElementType.ELEMENT_TYPE_VAR:
                case CorElementType.ELEMENT_TYPE_GENERICINST:
                case CorElementType.ELEMENT_TYPE_TYPEDBYREF:
                case CorElementType.ELEMENT_TYPE_FNPTR:
                case CorElementType.ELEMENT_TYPE_MVAR:
                case CorElementType.ELEMENT_TYPE_CMOD_REQD:
                case CorElementType.ELEMENT_TYPE_CMOD_OPT:
                case CorElementType.ELEMENT_TYPE_INTERNAL:
                case CorElementType.ELEMENT_TYPE_MAX:
                case CorElementType.ELEMENT_TYPE_MODIFIER:
                case CorElementType.ELEMENT_TYPE_SENTINEL:
                case CorElementType.ELEMENT_TYPE_PINNED:
                    return new MemoryViewUnknownReference(
                        address, name, parent, context, adaptor, process, typeId, typeLayout, objectSize);

                // Any element type not listed above throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(corElementType), corElementType, null);
            }
        }

        /// <summary>
        /// Value types are stored inline, so their address is the value itself and no pointer is
        /// read.
        /// </summary>
        private static bool IsValueType(CorElementType type)
        {
            switch (type)
            {
                case CorElementType.ELEMENT_TYPE_BOOLEAN:
                case CorElementType.ELEMENT_TYPE_CHAR:
                case CorElementType.ELEMENT_TYPE_I1:
                case CorElementType.ELEMENT_TYPE_U1:
                case CorElementType.ELEMENT_TYPE_I2:
                case CorElementType.ELEMENT_TYPE_U2:
                case CorElementType.ELEMENT_TYPE_I4:
                case CorElementType.ELEMENT_TYPE_U4:
                case CorElementType.ELEMENT_TYPE_I8:
                case CorElementType.ELEMENT_TYPE_U8:
                case CorElementType.ELEMENT_TYPE_R4:
                case CorElementType.ELEMENT_TYPE_R8:
                case CorElementType.ELEMENT_TYPE_VALUETYPE:
                case CorElementType.ELEMENT_TYPE_I:
                case CorElementType.ELEMENT_TYPE_U:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads 8 bytes, so pointers are assumed to be 64 bits wide.
        /// </summary>
        private static unsafe ulong GetAddress(ulong baseAddress, ICorDebugProcess corDebugProcess)
        {
            var address = baseAddress;
            UIntPtr bytesRead;
            HResultsEx.AssertSucceeded(
                corDebugProcess.ReadMemory(baseAddress, 8, (byte*)&address, &bytesRead),
                "ReadMemory failed");
            return address;
        }
    }
}
