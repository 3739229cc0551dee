/*
 * Runs IL interpretation for debugger evaluation over two kinds of values. A
 * CorRuntimeInterpreterValue wraps an ICorDebugValue that lives in the debuggee; artificial values
 * exist only inside the interpreter. Most operations switch on that kind: runtime values are
 * forwarded to the wrapped ICorDebugValue context, and artificial ones are handled locally, so
 * objects, arrays and strings created during interpretation are not written to the target. Each
 * interpreted call is first offered to a hook, then runs in a nested context one recursion level
 * deeper that shares the caller's argument array. ToRuntimeValue turns a final artificial result
 * into a real debuggee value, recursing through fields and array elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.WatchDumpDetection;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Evaluation.NewGen.VirtualExecution.FullInterpreter;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;
using Mono.Debugging.Win32.Values;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Access.Tokens;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using JetBrains.Util.Logging;
using MetadataLite.API;
using MetadataLite.IL;
using MetadataLite.JetMetadataLite;
using MetadataLite.Services;
using ValueTypeEx=JetBrains.Util.ValueTypeEx;
using ElementTypeEx=JetBrains.Metadata.Reader.API.ElementTypeEx;
using MetadataFieldInfo = JetBrains.Metadata.Utils.MetadataFieldInfo;

namespace Mono.Debugging.Win32.Evaluation.NewGen.VirtualExecution
{
  public partial class FullInterpreterContext : IInterpreterContext<IInterpreterValue>
  {
    /// <summary>
    /// Supplies metadata lookups, the active thread's app domain and the type universe; CallMethod
    /// passes it unchanged to every nested context.
    /// </summary>
    private readonly CorDebuggerSession myCorDebuggerSession;
    /// <summary>
    /// Performs the actual debuggee-side work; every CorRuntimeInterpreterValue operation is
    /// forwarded here.
    /// </summary>
    private readonly IInterpreterContext<ICorDebugValue> myCorInterpreterContext;
    /// <summary>
    /// The IL body being interpreted; its local count sizes myLocals and its return type drives the
    /// public ToRuntimeValue.
    /// </summary>
    private readonly IMethodBody myMethodBody;
    /// <summary>
    /// Filled lazily: a null slot means the local has not been read or written yet, and GetLocal
    /// gives it a default value on first read.
    /// </summary>
    private readonly IInterpreterValue[] myLocals;
    /// <summary>
    /// Not copied: CallMethod hands the caller's argument array to the nested context, so
    /// SetArgument in a callee writes into the array the caller passed.
    /// </summary>
    private readonly IInterpreterValue[] myArgs;
    private readonly IValueFetchOptions myValueFetchOptions;

    /// <summary>
    /// The root context has level 0 and each nested call adds one, so the context at level 128
    /// refuses any further call that is not hooked.
    /// </summary>
    private const int MaxRecursionLevel = 128;

    #region State

    /// <summary>
    /// Gates AssertStateChangeAllowed for runtime values; artificial values may always change.
    /// </summary>
    private readonly bool myAllowStateChange;

    #endregion

    private readonly ILogger myLogger;
    private readonly CancellationToken myCancellationToken;
    /// <summary>
    /// Nesting depth of this context, compared against MaxRecursionLevel in CallMethod.
    /// </summary>
    private readonly int myRecursionLevel;

    /// <summary>
    /// All arithmetic goes through the shared ClrArithmetic singleton, whatever the nesting depth.
    /// </summary>
    public IClrArithmetic ClrArithmetic => Mono.Debugging.Evaluation.NewGen.VirtualExecution.ClrArithmetic.Instance;

    public bool TargetIs64Bit => Environment.Is64BitProcess;

    /// <summary>
    /// recursionLevel defaults to 0 for the root context; CallMethod passes its own level plus one.
    /// </summary>
    public FullInterpreterContext(
      CorDebuggerSession corDebuggerSession,
      IInterpreterContext<ICorDebugValue> corInterpreterContext,
      IMethodBody methodBody,
      IInterpreterValue[] args,
      IValueFetchOptions valueFetchOptions, 
      bool allowStateChange,
      ILogger logger,
      CancellationToken cancellationToken,
      int recursionLevel = 0
    )
    {
      myCorDebuggerSession = corDebuggerSession;
      myCorInterpreterContext = corInterpreterContext;
      myMethodBody = methodBody;
      myArgs = args;
      myValueFetchOptions = valueFetchOptions;
      myAllowStateChange = allowStateChange;
      myLogger = logger;
      myCancellationToken = cancellationToken;
      myRecursionLevel = recursionLevel;
      
      myLocals = new IInterpreterValue[myMethodBody.LocalVariables.Length];
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException, with the description as parameter name, for any index
    /// outside 0..Length-1; for example, index 3 on a 3-element array fails.
    /// </summary>
    private void RangeAssert<T>(T[] arr, int index, string description)
    {
      if (index < 0 || index >= arr.Length)
        throw new ArgumentOutOfRangeException(description);
    }

    /// <summary>
    /// Returns the stored local, or on first read creates the default for the local's type and
    /// caches it, so later reads and in-place changes see the same instance.
    /// </summary>
    public IInterpreterValue GetLocal(int index)
    {
      RangeAssert(myLocals, index, "GetLocal");
      if (myLocals[index] != null)
        return myLocals[index];

      // An empty substitution is passed, so the local's type is used exactly as declared in the
      // method body.
      var localType = myMethodBody.LocalVariables[index].Type;
      myLocals[index] = CreateDefaultValue(localType, EmptyDictionary<IMetadataTypeParameter, IMetadataType>.Instance);
      return myLocals[index];
    }

    public void SetLocal(int index, IInterpreterValue interpreterValue)
    {
      RangeAssert(myLocals, index, "SetLocal");
      myLocals[index] = interpreterValue;
    }

    /// <summary>
    /// Shared exception for every by-ref path in this context; callers throw what it returns.
    /// </summary>
    public Exception ByRefParametersNotSupported()
    {
      return new NotSupportedException("calls with byRef parameters are not supported yet");
    }

    /// <summary>
    /// Locals cannot hold by-ref pointers here, so this always throws.
    /// </summary>
    public void SetByRefLocalPointerToValue(int index, IInterpreterValue interpreterValue)
    {
      throw ByRefParametersNotSupported();
    }

    public IInterpreterValue GetArgument(int index)
    {
      RangeAssert(myArgs, index, "GetArgument");
      return myArgs[index];
    }

    public void SetArgument(int index, IInterpreterValue interpreterValue)
    {
      RangeAssert(myArgs, index, "SetArgument");
      myArgs[index] = interpreterValue;
    }

    /// <summary>
    /// Resolves a well-known element type, such as Object, String, Type or Array, through the
    /// session's metadata loader and wraps it as a metadata class type.
    /// </summary>
    private IMetadataClassType GetMetadataTypeByElementType(ElementType elementType)
    {
      var wellKnownType = myCorDebuggerSession.MetadataStorage.MetadataLoader.GetWellKnownType(elementType);
      return MetadataTypeFactory.CreateClassType(wellKnownType, null, null);
    }

    /// <summary>
    /// Strings made by the interpreter stay artificial; ToRuntimeValue is what creates them in the
    /// debuggee.
    /// </summary>
    public IInterpreterValue CreateStringValue(string value)
    {
      return new ArtificialStringObjectInterpreterValue(value);
    }

    public IInterpreterValue CreatePrimitiveValue(object value)
    {
      return new ArtificialPrimitiveObjectInterpreterValue(value);
    }

    /// <summary>
    /// Runtime values are read through the debuggee context, which may flag them as pointer
    /// addresses. Artificial primitives return their stored value and are never addresses.
    /// Artificial strings, objects and arrays are rejected.
    /// </summary>
    public object AsPrimitive(IInterpreterValue interpreterValue, out bool isPointerAddress)
    {
      isPointerAddress = false;
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.AsPrimitive(corRuntimeInterpreterValue.CorDebugValue, out isPointerAddress);
        case IArtificialPrimitiveInterpreterValue artificialPrimitiveInterpreterValue:
          return artificialPrimitiveInterpreterValue.Value;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Only runtime values and artificial strings have a string form; any other value throws.
    /// </summary>
    public string AsString(IInterpreterValue interpreterValue)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.AsString(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialStringInterpreterValue artificialStringInterpreterValue:
          return artificialStringInterpreterValue.Value;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Artificial values answer from their IsDefault flag instead of reading memory.
    /// </summary>
    public bool IsZeroOrNull(IInterpreterValue interpreterValue)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.IsZeroOrNull(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialInterpreterValue artificialInterpreterValue:
          return artificialInterpreterValue.IsDefault;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Artificial values are reset in place, so every holder of the same instance sees the zeroed
    /// value. For runtime values, the success flag comes from the debuggee context.
    /// </summary>
    public bool TryFillZeros(IInterpreterValue interpreterValue)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.TryFillZeros(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialInterpreterValue artificialInterpreterValue:
          artificialInterpreterValue.MakeDefault();
          return true;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Only reference values may be null-tested; a value type here raises VerificationException.
    /// </summary>
    public bool IsNull(IInterpreterValue interpreterValue)
    {
      if (IsReferenceValue(interpreterValue))
        return interpreterValue.IsDefault;

      throw new VerificationException("Value is not reference.");
    }

    /// <summary>
    /// Untyped null, returned as one shared instance.
    /// </summary>
    public IInterpreterValue CreateNullReference()
    {
      return ArtificialObjectInterpreterValue.NullReference;
    }

    /// <summary>
    /// Typed null after substituting generic arguments. Arrays become an artificial array with
    /// length -1, strings an artificial null string, and simple primitives a primitive value built
    /// from the element type. Other classes become an artificial object created with false, the
    /// same form CreateDefaultValue uses. Any other type kind throws NotImplementedException.
    /// </summary>
    public IInterpreterValue CreateNullReference(IMetadataType type, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      type = type.SubstituteGenericArguments(substitution);
      switch (type)
      {
        case IMetadataArrayType metadataArrayType:
          return new ArtificialArrayInterpreterValue(metadataArrayType.ElementType, -1);
        case IMetadataClassType metadataClassType:
          if (metadataClassType.IsString())
            return new ArtificialStringObjectInterpreterValue(default(string));
          if (metadataClassType.ToElementType().IsSimplePrimitive())
            return new ArtificialPrimitiveObjectInterpreterValue(metadataClassType.ToElementType());
          return new ArtificialObjectInterpreterValue(type, false);
        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Reading raw memory always yields a runtime value, since that memory belongs to the debuggee.
    /// </summary>
    public IInterpreterValue CopyValueFromMemory(long address, ElementType elementType)
    {
      return new CorRuntimeInterpreterValue(myCorInterpreterContext.CopyValueFromMemory(address, elementType));
    }

    public IInterpreterValue CopyValueFromMemory(long address, IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      return new CorRuntimeInterpreterValue(myCorInterpreterContext.CopyValueFromMemory(address, metadataType, substitution));
    }

    public bool IsReferenceValue(IInterpreterValue interpreterValue)
    {
      return interpreterValue.IsReferenceValue;
    }

    /// <summary>
    /// Only runtime values have a debuggee address; artificial values throw
    /// NotImplementedException.
    /// </summary>
    public ulong GetReferenceAddress(IInterpreterValue referenceInterpreterValue)
    {
      switch (referenceInterpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.GetReferenceAddress(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotImplementedException();
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Resolves the debuggee function for a method. The owner type is substituted and built as a
    /// debuggee type in the current app domain, and the method token is then looked up in that
    /// type's module.
    /// </summary>
    private ICorDebugFunction GetCorDebugFunction(MethodSpecification specification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      var corType = specification.OwnerType.SubstituteGenericArguments(substitution).ConstructCorType(myCorDebuggerSession, AppDomain);
      var corTypeModule = corType.GetCorTypeModule(myCorDebuggerSession, AppDomain);
      return corTypeModule.GetFunctionFromToken(specification.Method.Token.Value);
    }

    /// <summary>
    /// Taken from the active thread's top frame, so it needs a thread with a call stack; the cast
    /// requires that frame's physical adapter to be a CorFramePhysicalAdapter.
    /// </summary>
    private ICorDebugAppDomain AppDomain => ((CorFramePhysicalAdapter) myCorDebuggerSession.ActiveThread.CallStack.TopFrame.ToInternal().PhysicalAdapter).AppDomain;

    /// <summary>
    /// Allocates the instance artificially and interprets the constructor on it, rather than
    /// running a constructor in the debuggee.
    /// </summary>
    public IInterpreterValue NewObject(MethodSpecification ctor, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IInterpreterValue[] args)
    {
      // special case for object: a new, non-null instance
      if (ctor.OwnerType.IsObject())
        return new ArtificialObjectInterpreterValue(GetMetadataTypeByElementType(ElementType.TYPE_OBJECT), true);
      
      // The new object is prepended to args as the constructor's this, and the constructor's own
      // result is dropped. For example, new Point(1, 2) interprets .ctor(obj, 1, 2) and returns
      // obj with whatever fields the constructor set through SetFieldValue.
      var artificialObjectInterpreterValue = new ArtificialObjectInterpreterValue(ctor.OwnerType.SubstituteGenericArguments(substitution), true);

      var actualArgs = args.Prepend(artificialObjectInterpreterValue).ToArray();
      CallMethod(new MethodInstantiation(ctor), substitution, actualArgs);
      return artificialObjectInterpreterValue;
    }

    /// <summary>
    /// Allocates an artificial instance of the substituted type; no constructor code runs.
    /// </summary>
    public IInterpreterValue NewObjectNoConstructor(IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      return new ArtificialObjectInterpreterValue(metadataType.SubstituteGenericArguments(substitution), true);
    }

    /// <summary>
    /// Runtime objects read the field in the debuggee. Artificial objects look it up by a
    /// specification whose owner type has been substituted.
    /// </summary>
    public IInterpreterValue GetFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IInterpreterValue objRef)
    {
      var fieldSpec = new FieldSpecification(fieldSpecification.Field, fieldSpecification.OwnerType.SubstituteGenericArguments(substitution));
      switch (objRef)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return new CorRuntimeInterpreterValue(myCorInterpreterContext.GetFieldValue(fieldSpecification, substitution, corRuntimeInterpreterValue.CorDebugValue));
        case IArtificialObjectInterpreterValue artificialObjectInterpreterValue:
          return artificialObjectInterpreterValue.GetFieldValue(fieldSpec);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// The outcome depends on both values. A runtime object with a runtime value is written in the
    /// debuggee, and an artificial object accepts any value. A runtime object with an artificial
    /// value throws NotSupportedException.
    /// </summary>
    public void SetFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IInterpreterValue objRef, IInterpreterValue interpreterValueToSet)
    {
      var fieldSpec = new FieldSpecification(fieldSpecification.Field, fieldSpecification.OwnerType.SubstituteGenericArguments(substitution));
      switch (objRef, interpreterValueToSet)
      {
        case (CorRuntimeInterpreterValue runtimeObject, CorRuntimeInterpreterValue runtimeValue):
          myCorInterpreterContext.SetFieldValue(fieldSpecification, substitution, runtimeObject.CorDebugValue, runtimeValue.CorDebugValue);
          return;
        case (IArtificialObjectInterpreterValue artificialObjectInterpreterValue, _):
          artificialObjectInterpreterValue.SetFieldValue(fieldSpec, interpreterValueToSet);
          return;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Static fields are always read from the debuggee, so the result is a runtime value.
    /// </summary>
    public IInterpreterValue GetStaticFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      return new CorRuntimeInterpreterValue(myCorInterpreterContext.GetStaticFieldValue(fieldSpecification, substitution));
    }

    /// <summary>
    /// Only runtime values can be stored into a static field; artificial values throw
    /// NotImplementedException.
    /// </summary>
    public void SetStaticFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IInterpreterValue interpreterValueToSet)
    {
      switch (interpreterValueToSet)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          myCorInterpreterContext.SetStaticFieldValue(fieldSpecification, substitution, corRuntimeInterpreterValue.CorDebugValue);
          return;
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotImplementedException();
        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Every array created during interpretation is artificial, whatever its element type.
    /// </summary>
    public IInterpreterValue NewSzArray(IMetadataType elementType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, int size)
    {
      return new ArtificialArrayInterpreterValue(elementType.SubstituteGenericArguments(substitution), size);
    }

    public uint GetArrayLength(IInterpreterValue arrayInterpreterValue)
    {
      switch (arrayInterpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.GetArrayLength(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialArrayInterpreterValue artificialArrayInterpreterValue:
          return artificialArrayInterpreterValue.Length;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Runs a callee by interpreting its IL in a nested context rather than invoking it in the
    /// debuggee.
    /// </summary>
    public IInterpreterValue CallMethod(MethodInstantiation methodInstantiation, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IInterpreterValue[] args)
    {
      // Hooks are tried before the depth check, so a hooked method still answers at the maximum
      // depth.
      if (TryHookMethod(methodInstantiation, substitution, args, out var result))
        return result;
      
      // With the root at level 0, this fires in the 129th context of a chain; the whole evaluation
      // is then aborted through OperationCanceledException.
      if (myRecursionLevel == MaxRecursionLevel)
      {
        myLogger.Warn("Aborting of interpretation because the max recursion level was exceeded");
        throw new OperationCanceledException();
      }
      
      // The IL body is read from the debuggee function; if it cannot be read, the call fails with
      // InterpreterException.
      if (!ICorDebugFunctionUtil.TryReadIlMethodBody(GetCorDebugFunction(methodInstantiation.MethodSpecification, substitution), myCorDebuggerSession, 
        out var methodBody))
        throw new InterpreterException("Can't read function body");
      
      
      // Generic arguments of the owner type and of the method instantiation are substituted with
      // this context's substitution before being handed to the nested run.
      var genericMethodArgs = methodInstantiation.MethodSpecification.OwnerType.Arguments
        .Select(x => x.SubstituteGenericArguments(substitution)).ToArray();
      var genericTypeArgs = methodInstantiation.GenericArguments.Select(x => x.SubstituteGenericArguments(substitution)).ToArray();
      // The nested context shares the session, the debuggee context, the fetch options, the
      // state-change permission and the cancellation token. It gets its own locals and a fresh
      // logger, plus the same args array that ExecuteInNormalContext also receives.
      var interpreter = new ILCodeInterpreter<IInterpreterValue>(new FullInterpreterContext(myCorDebuggerSession, myCorInterpreterContext, methodBody,
        args, myValueFetchOptions, myAllowStateChange, Logger.GetLogger<FullInterpreterContext>(), myCancellationToken, myRecursionLevel + 1));
      return interpreter.ExecuteInNormalContext(methodInstantiation.MethodSpecification.Method, methodBody, genericMethodArgs, genericTypeArgs, args);
    }

    /// <summary>
    /// Always reports false with a default result; this context offers no simplified instance
    /// calls.
    /// </summary>
    public bool TryPerformSimplifiedInstanceCall(MethodInstantiation methodInstantiation, IInterpreterValue thisArg, IInterpreterValue[] args, bool virtualCall,
      out IInterpreterValue returnInterpreterValue)
    {
      returnInterpreterValue = default;
      return false;
    }
    
    public MethodInstantiation LookupGenericInterfaceMethodOnArray(MethodInstantiation methodInstantiation)
    {
      return myCorInterpreterContext.LookupGenericInterfaceMethodOnArray(methodInstantiation);
    }

    /// <summary>
    /// Runtime values are boxed in the debuggee. An artificial reference value is already an object
    /// and is returned unchanged. An artificial value type is wrapped, so Unbox later returns that
    /// very instance.
    /// </summary>
    public IInterpreterValue Box(IInterpreterValue interpreterValue, IMetadataType reinterpretAsType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return new CorRuntimeInterpreterValue(myCorInterpreterContext.Box(corRuntimeInterpreterValue.CorDebugValue, reinterpretAsType, substitution));
        case IArtificialInterpreterValue artificialInterpreterValue:
        {
          if (artificialInterpreterValue.IsReferenceValue)
            return interpreterValue;
          
          return new ArtificialBoxedInterpreterInterpreterValue(artificialInterpreterValue);
        }
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Works like Box, except that when reinterpretAsType is given, the artificial value is first
    /// normalized to that type through NormalizeReturnValue and then wrapped.
    /// </summary>
    public IInterpreterValue BoxThis(IInterpreterValue interpreterValue, IMetadataType reinterpretAsType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return new CorRuntimeInterpreterValue(myCorInterpreterContext.BoxThis(corRuntimeInterpreterValue.CorDebugValue, reinterpretAsType, substitution));
        case IArtificialInterpreterValue artificialInterpreterValue:
          {
            if (artificialInterpreterValue.IsReferenceValue)
              return artificialInterpreterValue;
          
            if (reinterpretAsType is null)
              return new ArtificialBoxedInterpreterInterpreterValue(artificialInterpreterValue);
          
            return new ArtificialBoxedInterpreterInterpreterValue((IArtificialInterpreterValue)NormalizeReturnValue(reinterpretAsType, substitution, artificialInterpreterValue));
          }
        default:
          throw new ArgumentOutOfRangeException();
      }      
    }

    /// <summary>
    /// Boxed artificial values report the type of what they hold. Primitives map through their
    /// element type, strings to String and objects to their own type. Every artificial array maps
    /// to the general Array type, not to a type for its element.
    /// </summary>
    public IMetadataType GetValueMetadataType(IInterpreterValue interpreterValue)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.GetValueMetadataType(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialInterpreterValue genericArtificialInterpreterValue:
          {
            var artificialInterpreterValue = 
              (genericArtificialInterpreterValue as IArtificialBoxedInterpreterValue)?.BoxedValue ?? genericArtificialInterpreterValue;
            return artificialInterpreterValue switch {
              IArtificialPrimitiveInterpreterValue artificialPrimitiveInterpreterValue => GetMetadataTypeByElementType(artificialPrimitiveInterpreterValue.ElementType),
              IArtificialStringInterpreterValue _=> GetMetadataTypeByElementType(ElementType.String),
              IArtificialObjectInterpreterValue artificialObjectInterpreterValue => artificialObjectInterpreterValue.MetadataType,
              IArtificialArrayInterpreterValue _=> GetMetadataTypeByElementType(ElementType.Array),
              _ => throw new ArgumentOutOfRangeException()
            };
          }
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Any index list longer than one is rejected with NotSupportedException.
    /// </summary>
    public void MultiDimensionalArraysIsNotSupported(int[] indices)
    {
      if (indices.Length > 1)
        throw new NotSupportedException("getting an element of multi-dimensional array");
    }

    /// <summary>
    /// Runtime arrays accept any number of indices through the debuggee context; artificial arrays
    /// take exactly one index.
    /// </summary>
    public IInterpreterValue GetArrayElement(IInterpreterValue arrayReference, params int[] indices)
    {
      switch (arrayReference)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return new CorRuntimeInterpreterValue(myCorInterpreterContext.GetArrayElement(corRuntimeInterpreterValue.CorDebugValue, indices));
        case IArtificialArrayInterpreterValue artificialArrayInterpreterValue:
          MultiDimensionalArraysIsNotSupported(indices);
          return artificialArrayInterpreterValue.GetElement(indices.Single());
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Only artificial arrays can be written, so debuggee array elements are never changed here; a
    /// runtime array raises VerificationException.
    /// </summary>
    public void SetArrayElement(IInterpreterValue arrayReference, IInterpreterValue newInterpreterValue, params int[] indices)
    {
      MultiDimensionalArraysIsNotSupported(indices);
      
      var artificialArrayInterpreterValue = arrayReference as IArtificialArrayInterpreterValue;
      if (!(arrayReference is IArtificialArrayInterpreterValue))
        throw new VerificationException("Array is expected here");
      
      artificialArrayInterpreterValue.SetElement(indices.Single(), newInterpreterValue);
    }

    /// <summary>
    /// Artificial values unbox only when they are boxed wrappers, returning the wrapped instance
    /// itself; any other artificial value throws.
    /// </summary>
    public IInterpreterValue Unbox(IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IInterpreterValue interpreterValue)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return new CorRuntimeInterpreterValue(myCorInterpreterContext.Unbox(metadataType, substitution, corRuntimeInterpreterValue.CorDebugValue));
        case IArtificialBoxedInterpreterValue artificialInterpreterValue:
          return artificialInterpreterValue.BoxedValue;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    
    public bool IsCopyToSupported()
    {
      return true;
    }
    
    /// <summary>
    /// Only a copy from one runtime value to another is carried out, inside the debuggee; mixed
    /// pairs throw NotImplementedException.
    /// </summary>
    public void CopyTo(IInterpreterValue source, IInterpreterValue dest)
    {
      switch (source, dest)
      {
        case (CorRuntimeInterpreterValue corRuntimeInterpreterValue, CorRuntimeInterpreterValue runtimeInterpreterValue):
          myCorInterpreterContext.CopyTo(corRuntimeInterpreterValue.CorDebugValue, runtimeInterpreterValue.CorDebugValue);
          return;
        case (IArtificialInterpreterValue sourceValue, IArtificialInterpreterValue destValue):
          if (!GetValueMetadataType(sourceValue).IsEqualTo(GetValueMetadataType(destValue)))
            return;
          
          throw new NotImplementedException();
        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Target invocation is never allowed from this context; every call throws
    /// TargetInvokeDisabledException.
    /// </summary>
    public void AssertTargetInvokeAllowed()
    {
      throw new TargetInvokeDisabledException();
    }

    /// <summary>
    /// Artificial values belong to the interpreter, so changing them is always allowed. For runtime
    /// values, or when no value is passed, myAllowStateChange decides.
    /// </summary>
    public void AssertStateChangeAllowed(IInterpreterValue changedInterpreterValue = null)
    {
      switch (changedInterpreterValue)
      {
        case IArtificialInterpreterValue _:
          return;
      }
      
      if (myAllowStateChange)
        return;
            
      throw new TargetInvokeDisabledException();
    }

    /// <summary>
    /// For class types, returns all interfaces they implement as a set; other types yield the
    /// shared empty set.
    /// </summary>
    public ISet<IMetadataType> GetComInterfaces(IInterpreterValue interpreterValue)
    {
      if (GetValueMetadataType(interpreterValue) is IMetadataClassType metadataClassType) return MetadataTypeUtil.GetInterfaces(metadataClassType).Cast<IMetadataType>().ToJetHashSet();

      return EmptySet<IMetadataType>.InstanceSet;
    }

    /// <summary>
    /// Builds a fresh artificial object of the well-known Type type; the requested type and the
    /// substitution are not consulted.
    /// </summary>
    public IInterpreterValue GetTypeObject(IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      return new ArtificialObjectInterpreterValue(GetMetadataTypeByElementType(ElementType.TYPE_Type), true);
    }

    /// <summary>
    /// Reflection objects, field handles, method addresses, delegates and SizeOf are not
    /// implemented here and always throw NotImplementedException.
    /// </summary>
    public IInterpreterValue GetMethodInfo(MethodInstantiation method, IMetadataType genericType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      throw new NotImplementedException();
    }

    public IInterpreterValue GetFieldInfo(FieldSpecification field, IMetadataType genericType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      throw new NotImplementedException();
    }

    public IInterpreterValue GetFieldInfoHandle(FieldSpecification field, IMetadataType genericType,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution, bool forceFieldAssemblyLoad)
    {
      throw new NotImplementedException();
    }

    public IInterpreterValue GetMethodAddress(MethodInstantiation methodInstantiation, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      throw new NotImplementedException();
    }

    public IInterpreterValue CreateDelegateValue(MethodInstantiation targetMethod, IDictionary<IMetadataTypeParameter, IMetadataType> substitution, IMetadataClassType delegateType, IInterpreterValue targetCanBeNull)
    {
      throw new NotImplementedException();
    }

    public uint SizeOf(IMetadataClassType metadataType, Dictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Address questions are answered only for runtime values, through the debuggee context;
    /// artificial values throw NotImplementedException.
    /// </summary>
    public bool CanBeTreatedAsAddress(IInterpreterValue originInterpreterValue)
    {
      if (originInterpreterValue is CorRuntimeInterpreterValue corRuntimeInterpreterValue)
        return myCorInterpreterContext.CanBeTreatedAsAddress(corRuntimeInterpreterValue.CorDebugValue);

      throw new NotImplementedException();
    }

    /// <summary>
    /// Dereferences a runtime by-ref in the debuggee; artificial values have no by-ref form here.
    /// </summary>
    public IInterpreterValue DereferenceByRef(IInterpreterValue interpreterValue)
    {
      if (interpreterValue is CorRuntimeInterpreterValue corRuntimeInterpreterValue)
        return new CorRuntimeInterpreterValue(myCorInterpreterContext.DereferenceByRef(corRuntimeInterpreterValue.CorDebugValue));
      
      throw new NotImplementedException();
    }

    /// <summary>
    /// By-ref status is known only for runtime values; artificial values throw.
    /// </summary>
    public bool IsByRef(IInterpreterValue interpreterValue)
    {
      if (interpreterValue is CorRuntimeInterpreterValue corRuntimeInterpreterValue)
        return myCorInterpreterContext.IsByRef(corRuntimeInterpreterValue.CorDebugValue);
      
      throw new NotImplementedException();
    }

    /// <summary>
    /// Only runtime arguments are prepared, by the debuggee context; artificial ones throw
    /// NotImplementedException.
    /// </summary>
    public IInterpreterValue PrepareManagedReferenceArgBeforeCall(IInterpreterValue interpreterValue, IMetadataType type, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return new CorRuntimeInterpreterValue(myCorInterpreterContext.PrepareManagedReferenceArgBeforeCall(corRuntimeInterpreterValue.CorDebugValue, type, substitution));
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotImplementedException();
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Default values after substitution. Arrays become an artificial array with length -1, simple
    /// primitives a zero of the matching CLR type, strings an artificial null string, and other
    /// classes an artificial object created with false. For example, Int32 yields
    /// Activator.CreateInstance(typeof(int)), which is 0, and Boolean yields false.
    /// </summary>
    public IInterpreterValue CreateDefaultValue(IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      var type = metadataType.SubstituteGenericArguments(substitution);
      switch (type)
      {
        case IMetadataArrayType metadataArrayType:
          return new ArtificialArrayInterpreterValue(metadataArrayType.ElementType, -1);
        case IMetadataClassType metadataClassType:
          // Assertion.NotNull fails if a simple primitive element type has no CLR primitive
          // counterpart.
          if (metadataClassType.ToElementType().IsSimplePrimitive())
            return new ArtificialPrimitiveObjectInterpreterValue(Activator.CreateInstance(Assertion.NotNull(metadataClassType.ToElementType().ToPrimitiveType(), "Primitive type expected")));
          
          if (metadataClassType.IsString())
            return new ArtificialStringObjectInterpreterValue(default(string));
          
          return new ArtificialObjectInterpreterValue(metadataClassType, false);
        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Always throws, because by-ref parameters are not supported here.
    /// </summary>
    public bool TryReAssignParameterAfterMethodCall(IInterpreterValue interpreterValue, IMetadataType type, Dictionary<IMetadataTypeParameter, IMetadataType> substitution,
      bool passedByRefAlready, out IInterpreterValue restored)
    {
      throw ByRefParametersNotSupported();
    }

    /// <summary>
    /// Interpretation is always permitted in this context.
    /// </summary>
    public bool InterpretationIsAllowed()
    {
      return true;
    }

    public bool TryHookMethod(MethodInstantiation method, IDictionary<IMetadataTypeParameter, IMetadataType> substitutions, IInterpreterValue[] arguments, out IInterpreterValue result)
    {
      // Reads a string argument of either value kind; any other kind throws.
      string GetString(IInterpreterValue value)
      {
        return value switch {
          CorRuntimeInterpreterValue corRuntimeInterpreterValue => myCorInterpreterContext.AsString(corRuntimeInterpreterValue.CorDebugValue),
          IArtificialStringInterpreterValue artificialInterpreterValue => artificialInterpreterValue.Value,
          _ => throw new ArgumentOutOfRangeException()
        };
      }

      // result stays null unless a hook matches, and the return value is derived from that.
      result = default;
      var type = method.MethodSpecification.OwnerType.SubstituteGenericArguments(substitutions);
      var methodDescription = method.MethodSpecification.Method;
      var methodName = methodDescription.Name;
      var methodParams = methodDescription.Parameters;

      // Only the two-string static overload of String.Equals is answered here, so it avoids a
      // nested interpretation or a target call. Like that method, a null string equals only null.
      if (type.FullName == "System.String" 
          && methodName == "Equals" 
          && methodParams.Length == 2 
          && methodParams[0].Type.IsString() 
          && methodParams[1].Type.IsString())
      {
        // Arguments follow the parameter order; for example, Equals("a", "a") yields an artificial
        // primitive true.
        var arg1 = GetString(arguments[0]);
        var arg2 = GetString(arguments[1]);
        result = new ArtificialPrimitiveObjectInterpreterValue(string.Equals(arg1, arg2));
      }

      // True exactly when a hook produced a value.
      return result != null;
    }

    /// <summary>
    /// Value factory of the session's type universe; the cast requires that universe to be a
    /// CorTypeUniverse. ToRuntimeValue uses it to build decimals.
    /// </summary>
    private IValueFactory<ICorValue> ValueFactory => ((CorTypeUniverse) myCorDebuggerSession.TypeUniverse).ValueServices.ValueFactory;
    
    #region Translate to ICorDebugValue

    /// <summary>
    /// Turns an interpreter result into a debuggee value for the given frame. A separate debuggee
    /// context is built with target invokes allowed and interpretation turned off, so materializing
    /// artificial values may call into the debuggee but does not re-enter interpretation.
    /// </summary>
    public ICorDebugValue ToRuntimeValue(IStackFrame stackFrame, IInterpreterValue value, IDictionary<IMetadataTypeParameter, IMetadataType> substitutions)
    {
      var context = new CorInterpreterContext(stackFrame, myValueFetchOptions.WithOverridden(options =>
              {
                        options.AllowTargetInvoke = true;
                        options.TryInterpret = false;
              }), 
              ClrArithmetic, 
              null,
              myCorDebuggerSession.MetadataStorage.MetadataLoader,
              myCorDebuggerSession.ObjectIdManager
              );
      
      switch (value)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          // Runtime values are already debuggee values and pass through unchanged.
          return corRuntimeInterpreterValue.CorDebugValue;
        case IArtificialInterpreterValue artificialInterpreterValue:
          // Artificial results are shaped by the interpreted method's return type, substituted
          // with the given substitutions.
          var returnType = myMethodBody.GetReturnType(substitutions, out var isVoid);
          return ToRuntimeValue(stackFrame, context, artificialInterpreterValue, returnType);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Materializes an artificial value recursively. Primitives follow the expected type, strings
    /// are created directly, arrays are filled element by element, decimals are built from their
    /// bit fields, and other objects are written field by field on an instance made without a
    /// constructor. The empty substitution means expected types are used as given.
    /// </summary>
    private ICorDebugValue ToRuntimeValue(IStackFrame frame, IInterpreterContext<ICorDebugValue> context, IArtificialInterpreterValue artificialInterpreterValue, IMetadataType returnType)
    {
      bool TryGetCorDebugValue(IInterpreterValue value, out ICorDebugValue corDebugValue)
      {
        // Elements and fields that are already runtime values are reused without conversion.
        corDebugValue = (value as CorRuntimeInterpreterValue)?.CorDebugValue;
        return corDebugValue != null;
      }

      IDictionary<IMetadataTypeParameter, IMetadataType> substitution = EmptyDictionary<IMetadataTypeParameter, IMetadataType>.Instance;
      
      switch (artificialInterpreterValue)
      {
        // Case order matters: the enum return type is checked before the plain primitive case, so
        // an integer result of an enum-returning method becomes an enum value instead of a bare
        // integer.
        case IArtificialPrimitiveInterpreterValue artificialPrimitiveInterpreterValue when returnType.IsEnum():
          return context.NormalizeReturnValue(returnType, substitution, context.CreatePrimitiveValue(artificialPrimitiveInterpreterValue.Value));
        // A boolean result may be held as an integer on the IL stack, so the value goes through
        // Convert.ToInt32 and ToBool before the runtime primitive is created.
        case IArtificialPrimitiveInterpreterValue artificialPrimitiveInterpreterValue when returnType.FullName == "System.Boolean":
          return context.CreatePrimitiveValue(Convert.ToInt32(artificialPrimitiveInterpreterValue.Value).ToBool());
        case IArtificialEnumInterpreterValue artificialEnumInterpreterValue:
          return context.NormalizeReturnValue(artificialEnumInterpreterValue.EnumType, substitution, context.CreatePrimitiveValue(artificialEnumInterpreterValue.Value));
        case IArtificialStringInterpreterValue artificialStringInterpreterValue:
          return context.CreateStringValue(artificialStringInterpreterValue.Value);
        case IArtificialPrimitiveInterpreterValue artificialPrimitiveInterpreterValue:
          return context.CreatePrimitiveValue(artificialPrimitiveInterpreterValue.Value);
        case IArtificialArrayInterpreterValue artificialArrayInterpreterValue:
          // The debuggee array is created with the artificial array's element type and length and
          // then filled in index order. Artificial elements are converted recursively, with the
          // element type as their expected type.
          var corArray = context.NewSzArray(artificialArrayInterpreterValue.ElementType, substitution, (int) artificialArrayInterpreterValue.Length);
          var elementsArtificialValues = (artificialArrayInterpreterValue as IEnumerable<IInterpreterValue>).ToArray();
          for (var index = 0; index < elementsArtificialValues.Length; index++)
          {
            var elementArtificialValue = elementsArtificialValues[index];
            if (!TryGetCorDebugValue(elementArtificialValue, out var corDebugValue))
              corDebugValue = ToRuntimeValue(frame, context, (IArtificialInterpreterValue) elementArtificialValue, artificialArrayInterpreterValue.ElementType);
            context.SetArrayElement(corArray, corDebugValue, index);
          }
          return corArray;
        case IArtificialObjectInterpreterValue artificialObjectInterpreterValue:
        {
          // Decimals are rebuilt from their four 32-bit parts through the session's value factory
          // instead of field by field.
          if (artificialObjectInterpreterValue.MetadataType.IsDecimal())
          {
            var fields = artificialObjectInterpreterValue.GetFields();

            // Finds the single field with the given name and converts it to T. Runtime fields are
            // read through the debuggee context, and artificial primitives are converted with
            // Convert.ChangeType; a missing or duplicated name makes Single throw.
            T GetField<T>(string fieldName)
            {
              var field = fields.Single(x => x.Key.Field.Name == fieldName).Value;
              return field switch {
                CorRuntimeInterpreterValue corRuntimeInterpreterValue => (T) context.AsPrimitive(corRuntimeInterpreterValue.CorDebugValue, typeof(T).ToElementType()),
                IArtificialPrimitiveInterpreterValue artificialPrimitiveInterpreterValue => (T) Convert.ChangeType(artificialPrimitiveInterpreterValue.Value, typeof(T)),
                _ => throw new ArgumentOutOfRangeException()
              };
            }

            int[] parts;
            // The field layout depends on the declaring assembly's version. From 5.0 on, the low
            // 64 bits sit in _lo64, next to _hi32 and _flags; before that, there are four int
            // fields: lo, mid, hi and flags.
            if (artificialObjectInterpreterValue.MetadataType.ToLite().AssemblyVersionGreaterThanOrEqualTo(new Version(5, 0)))
            {
              // new decimal(int[]) expects lo, mid, hi, flags, so the upper half of _lo64 fills
              // the mid slot and _hi32 the hi slot. For example, _lo64 = 0x0000000500000007 puts 7
              // and 5 in the first two slots.
              var lo64 = GetField<ulong>("_lo64");
              var hi = (int) (lo64 >> 32);
              var mid = (int) GetField<uint>("_hi32");
              var flags = GetField<int>("_flags");
              parts = new[] { (int) lo64, hi, mid, flags };
            }
            else
            {
              parts = new[] { GetField<int>("lo"), GetField<int>("mid"), GetField<int>("hi"), GetField<int>("flags") };
            }
            
            // The decimal is created in the frame with full invokes allowed on the fetch options.
            return ValueFactory.CreateDecimal(frame, myValueFetchOptions.AllowFullInvokes(true), new decimal(parts)).Value;
          }
          
          // Other objects get a debuggee instance without running a constructor, and then each
          // recorded field is written. Nested artificial field values are converted using the
          // field's declared type.
          var newObjRef = context.NewObjectNoConstructor(artificialObjectInterpreterValue.MetadataType, substitution);
          foreach (var (fieldSpecification, interpreterValue) in artificialObjectInterpreterValue.GetFields())
          {
            if (!TryGetCorDebugValue(interpreterValue, out var corDebugValue))
              corDebugValue = ToRuntimeValue(frame, context, (IArtificialInterpreterValue) interpreterValue, fieldSpecification.Field.Type);
            context.SetFieldValue(fieldSpecification, substitution, newObjRef, corDebugValue);
          }
          return newObjRef;
        }
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    #endregion
    
    /// <summary>
    /// Throws OperationCanceledException once cancellation of the evaluation is requested.
    /// </summary>
    public void ThrowIfCancelled()
    {
      myCancellationToken.ThrowIfCancellationRequested();
    }
    
    /// <summary>
    /// Synthetic variables, saved results, user objects, GC handles, frame generic arguments and
    /// the locals count are unavailable in this context; each of these members throws
    /// NotSupportedException.
    /// </summary>
    public void CreateSyntheticVariable(string name, IMetadataType metadataTypeInfo,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      throw new NotSupportedException();
    }

    public void SetSyntheticVariable(string name, IInterpreterValue interpreterValue, IMetadataType metadataClassType,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      throw new NotSupportedException();
    }

    public (IInterpreterValue interpreterValue, IMetadataType metadataType) GetSyntheticVariable(string name)
    {
      throw new NotSupportedException();
    }

    public void SaveOrUpdateEvaluationResult(IMetadataType type, IInterpreterValue result)
    {
      throw new NotSupportedException();
    }

    public IInterpreterValue GetUserObject(string name)
    {
      throw new NotSupportedException();
    }
    
    public IInterpreterValue AllocGcHandleIfNeeded(IInterpreterValue interpreterValue)
    {
      throw new NotSupportedException();
    }

    public void ReleaseAllGcHandles()
    {
      throw new NotSupportedException();
    }

    public IMetadataType[] GetFrameGenericTypeArguments()
    {
      throw new NotSupportedException();
    }

    public IMetadataType[] GetFrameGenericMethodArguments()
    {
      throw new NotSupportedException();
    }

    public int GetLocalsCount()
    {
      throw new NotSupportedException();
    }
    
    /// <summary>
    /// Writing to debuggee memory needs a runtime value; artificial values have no memory
    /// representation and throw NotSupportedException.
    /// </summary>
    public void CopyValueToMemory(long address, IInterpreterValue interpreterValue, ElementType elementType)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          myCorInterpreterContext.CopyValueToMemory(address, corRuntimeInterpreterValue.CorDebugValue, elementType);
          return;
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotSupportedException();
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Follows the same rule as the element-type overload, forwarding the metadata type and
    /// substitution instead of an element type.
    /// </summary>
    public void CopyValueToMemory(long address, IInterpreterValue interpreterValue, IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          myCorInterpreterContext.CopyValueToMemory(address, corRuntimeInterpreterValue.CorDebugValue, metadataType, substitution);
          return;
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotSupportedException();
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    
    /// <summary>
    /// Only a runtime reference has an address that can be written to memory.
    /// </summary>
    public void WriteReferenceAddressToMemory(long address, IInterpreterValue interpreterValue)
    {
      switch (interpreterValue)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          myCorInterpreterContext.WriteReferenceAddressToMemory(address, corRuntimeInterpreterValue.CorDebugValue);
          return;
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotSupportedException();
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Artificial values exist only in the interpreter and therefore have no address.
    /// </summary>
    public long GetValueAddress(IInterpreterValue value)
    {
      switch (value)
      {
        case CorRuntimeInterpreterValue corRuntimeInterpreterValue:
          return myCorInterpreterContext.GetValueAddress(corRuntimeInterpreterValue.CorDebugValue);
        case IArtificialInterpreterValue artificialInterpreterValue:
          throw new NotSupportedException();
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Any address read back becomes a runtime value referring into the debuggee.
    /// </summary>
    public IInterpreterValue GetReferenceFromAddress(long address)
    {
      return new CorRuntimeInterpreterValue(myCorInterpreterContext.GetReferenceFromAddress(address));
    }
  }
}
