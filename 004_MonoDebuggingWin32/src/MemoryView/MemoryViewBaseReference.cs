using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Win32.MemoryView
{
    /// <summary>
    /// Base reference type - responsible to create child values - according
    /// to the stack frame arguments or local values. Arrays and types are
    /// referenced by memory pointers.
    /// </summary>
    public abstract class MemoryViewBaseReference : IObjectValueSource<CorEvaluationContext>
    {
        /// <param name="address">
        /// The address of this reference in the process' memory.
        /// This address is used to read memory for this object.
        /// </param>
        /// <param name="name">
        /// Base presentation for corresponding object value.
        /// Null, if object is child value and has ObjectValueFlags.Array flag or it's direct parent has it.
        /// </param>
        /// <param name="parentSource">
        /// ObjectValueSource for the parent object, or current stackframe object
        /// value source, if parent of this object is stackframe.
        /// </param>
        /// <param name="context">
        /// Provides date about current evaluation, contains iCorDebug process wrapper,
        /// current frame, thread etc.
        /// </param>
        /// <param name="adaptor">
        /// Stores encapsulated procedures to perform debugging actions on a specified session.
        /// Can call actions for base .NET types and their arrays.
        /// </param>
        /// <param name="process">
        /// Encapsulates ICorApi process from mscordbg.
        /// </param>
        /// <param name="typeId">
        /// COR type identifier - holds information about the type of this reference object.
        /// </param>
        /// <param name="layout">
        /// COR type layout - holds information about the layout of the type.
        /// </param>
        /// <param name="objectSize">
        /// Byte size allocated by the object.
        /// </param>
        protected MemoryViewBaseReference(
            ulong address,
            string name,
            IObjectValueSource<CorEvaluationContext> parentSource,
            CorEvaluationContext context,
            CorObjectAdaptor adaptor,
            ICorDebugProcess5 process,
            COR_TYPEID typeId,
            COR_TYPE_LAYOUT layout,
            ulong objectSize)
        {
            // The type is resolved once here, and both Type and TypeName derive from it.
            ICorDebugType elementType;
            HResultsEx.AssertSucceeded(process.GetTypeForTypeID(typeId, out elementType), "GetTypeForTypeID failed");

            Address = address;
            ParentSource = parentSource;
            Context = context;
            Adaptor = adaptor;
            // The session is cast to CorDebuggerSession, so only that session type is accepted;
            // memory reads later go through its CorProcess.
            Session = (CorDebuggerSession)Adaptor.Session;
            Process = process;
            Type = elementType;
            TypeName = MetadataUtil.FormatTypeNameClrStyle(CorMetadataUtil.GetMetadataType(elementType, Session));
            TypeId = typeId;
            Layout = layout;
            ObjectSize = objectSize;
            // Name falls back to the address text; it is set last because GetDefaultPresentation
            // reads Address and ObjectSize.
            Name = name ?? GetDefaultPresentation();
        }

        #region IObjectValueSource members

        /// <summary>
        /// Returns value presentation for an value the reference corresponds to.
        /// </summary>
        /// <returns>
        /// Returns value presentation for an value the reference corresponds to.
        /// </returns>
        public abstract string GetPresentationValue();

        /// <inheritdoc />
        public abstract ObjectValue GetValue(ObjectPath path, IEvaluationOptions options);

        /// <inheritdoc />
        public ObjectValue[] GetChildren(ObjectPath path, int index, int count, IEvaluationOptions options)
        {
            // Children are evaluated in a context whose options forbid code execution in the
            // debuggee.
            var context = GetChildrenContext(options);
            return OnGetChildren(path, index, count, context);
        }

        /// <inheritdoc />
        public ValuePresentation SetValue(ObjectPath path, string value, IEvaluationOptions options)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IRawValue GetRawValue(ObjectPath path, IEvaluationOptions options)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void SetRawValue(ObjectPath path, IRawValue value, IEvaluationOptions options)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Subclasses receive a context that already forbids target invocation.
        /// </summary>
        protected abstract ObjectValue[] OnGetChildren(ObjectPath path, int index, int count, CorEvaluationContext context);

        #region private helper methods
        private CorEvaluationContext GetChildrenContext(IEvaluationOptions options)
        {
            return Context.WithOptions(options).WithModifiedOptions(delegate (IMutableEvaluationOptions evaluationOptions)
            {
                // Options may be null; then the timeout is left as Context has it.
                if (options != null)
                {
                    evaluationOptions.EvaluationTimeout = options.MemberEvaluationTimeout;
                }

                // Target invocation and method evaluation are turned off so that showing children
                // only reads memory.
                evaluationOptions.AllowTargetInvoke = false;
                evaluationOptions.AllowMethodEvaluation = false;
                evaluationOptions.AllowMethodEvaluation = false;
            });
        }

        /// <summary>
        /// Get default summary value, if other summary representations are not
        /// implemented or unsuccessful.
        /// </summary>
        /// <returns>
        /// Surrogate object summary with the address of the object.
        /// </returns>
        protected string GetDefaultPresentation()
        {
            // ObjectSize is unsigned, so this holds only for zero, which is the default when the
            // size is not known.
            if (ObjectSize <= 0)
            {
                // The address is printed as 16 hex digits, for example @0x00000000001a2b3c.
                return $"@0x{Address:x16}";
            }

            return $"@0x{Address:x16} ({ObjectSize} bytes)";
        }

        /// <summary>
        /// Reads an unsigned 32-bit value at the offset from the base address of the element. 
        /// </summary>
        /// <param name="offset">
        /// Offset of the parameter from the base address.
        /// </param>
        protected unsafe uint ReadUintParameterAtAddress(int offset)
        {
            // The offset is added to this reference's Address; a negative offset would wrap around
            // when cast to ulong.
            var newAddress = Address + (ulong)offset;
            uint arrayParameter;
            UIntPtr bytesRead;
            // Exactly 4 bytes are read into the local, so the value takes the target's byte order.
            HResultsEx.AssertSucceeded(
                Session.CorProcess.ReadMemory(newAddress, 4, (byte*)&arrayParameter, &bytesRead),
                "ReadMemory");
            return arrayParameter;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Address of the element in process memory.
        /// </summary>
        public ulong Address { get; }

        /// <summary>
        /// Parent to this reference - from object value hierarchy point of view.
        /// </summary>
        public IDebuggerHierarchicalObject ParentSource { get; }

        /// <summary>
        /// Debug session evaluation context - used to control timeouts and debug
        /// layout. Stores information about current process and thread.
        /// </summary>
        public CorEvaluationContext Context { get; }

        /// <summary>
        /// Object value adaptor to interact with current debug session and
        /// .NET debugger. Controls lifetime of debug session.
        /// </summary>
        public CorObjectAdaptor Adaptor { get; }

        /// <summary>
        /// COM-interop debug process representation.
        /// </summary>
        public ICorDebugProcess5 Process { get; }

        /// <summary>
        /// COM-interop metadata representation of the object type.
        /// </summary>
        public ICorDebugType Type { get; }

        /// <summary>
        /// String name of the element type.
        /// </summary>
        public string TypeName { get; }

        /// <summary>
        /// COM-interop value type identifier - holds information about layout, id and type.
        /// </summary>
        public COR_TYPEID TypeId { get; }

        /// <summary>
        /// COM-interop type layout for this reference element.
        /// </summary>
        public COR_TYPE_LAYOUT Layout { get; }

        /// <summary>
        /// Byte size allocated by the object.
        /// </summary>
        public ulong ObjectSize { get; }

        /// <summary>
        /// Presentation string for this reference.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Represents the debug session - ongoing debugging session from the
        /// engine start until process termination.
        /// </summary>
        public CorDebuggerSession Session { get; }
        #endregion
    }
}
