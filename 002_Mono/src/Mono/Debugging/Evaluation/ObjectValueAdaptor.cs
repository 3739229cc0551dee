/*
 * Base adaptor through which the evaluator builds and describes debuggee values for a concrete
 * runtime. Subclasses supply type lookup, naming and primitive value creation, and this class
 * composes those into display names, decimal values and arrays. Array creation goes through the
 * injected Invocator, which calls System.Array.CreateInstance in the debuggee, and synchronous
 * waits go through the injected AsyncOperationManager. The Injected properties are assigned after
 * construction, so members that use them work only once injection has run; Initialize itself does
 * nothing.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.Tools;
using TypeSystem;

namespace Mono.Debugging.Evaluation
{
  public abstract class ObjectValueAdaptor<TContext,TType,TValue> : IObjectValueAdaptor<TContext,TType,TValue>, IInitializable 
    where TType : class
    where TContext : EvaluationContext
    where TValue : class
  {
    [Injected]
    public IOperationsController OperationsController { get; protected internal set; }
    [Injected]
    public IDebuggerSessionInternal<TContext, TType, TValue> Session { get; protected internal set; }
    [Injected]
    public IAsyncOperationManager AsyncOperationManager { get; protected internal set; }
    
    protected ObjectValueAdaptor([NotNull] ILogger logger, IDebuggerMethodResolver<TContext, TType> methodResolver)
    {
      Logger = logger;
      MethodResolver = methodResolver;
    }

    public void Initialize()
    {
    }

    #region IObjectValueAdaptor members
    public abstract bool IsValueType(TType type);

    public abstract TType GetValueType(TContext ctx, TValue val);

    /// <summary>
    /// Nested-type separators are normalized first, so "Outer+Inner" is formatted as "Outer.Inner"
    /// over its whole length; a null name yields an empty string.
    /// </summary>
    public virtual string GetDisplayTypeName(string typeName, bool showFullyQualifiedTypeName)
    {
      if (typeName == null)
        return "";

      return TypeNamingUtil.GetDisplayTypeName(typeName.Replace('+', '.'), 0, typeName.Length, showFullyQualifiedTypeName);
    }

    public virtual string GetDisplayTypeName(TContext ctx, string typeName)
    {
      return GetDisplayTypeName(typeName, ctx.Options.ShowFullyQualifiedTypeNames);
    }

    public string GetDisplayTypeName(TContext ctx, TType type)
    {
      // A null type returns an empty string before GetTypeName is asked. Otherwise the display
      // form follows the context's ShowFullyQualifiedTypeNames option.
      if(type == null)
        return string.Empty;
      
      return GetDisplayTypeName(ctx, type, ctx.Options.ShowFullyQualifiedTypeNames);
    }

    public string GetDisplayTypeName(TContext ctx, TType type, bool showFullyQualifiedTypeNames)
    {
      return GetDisplayTypeName(GetTypeName(ctx, type), showFullyQualifiedTypeNames);
    }

    public abstract string GetTypeName(TContext ctx, TType type);

    public abstract IReifiedType<TValue> GetReifiedType(TType type);
    public abstract TType GetType(IReifiedType reifiedType);

    public abstract TType GetType(TContext ctx, string name, TType[] typeArgs);

    public TType GetType(TContext ctx, string name)
    {
      return GetType(ctx, name, null);
    }

    public virtual string GetValueTypeName(TContext ctx, TValue val)
    {
      return GetTypeName(ctx, GetValueType(ctx, val));
    }

    public abstract TValue CreateTypeObject(TContext ctx, TType type);

    /// <summary>
    /// Static fields of a generic class exist once per closed type, so all adaptors with the same
    /// TType and TValue share these zero-length arrays.
    /// </summary>
    private static readonly TType[] ourEmptyTypeArray = new TType[0];
    private static readonly TValue[] ourEmptyValueArray = new TValue[0];

    public TType[] EmptyTypeArray => ourEmptyTypeArray;
    public TValue[] EmptyValueArray => ourEmptyValueArray;

    #region CreateValue
    public TValue CreateValue(TContext ctx, object value)
    {
      // Null has no runtime type to pick, so callers must use CreateNullValue.
      if (value == null)
        throw new ArgumentNullException("value", "Use CreateNullValue instead");
      
      if (value is string)
        return CreateStringValue(ctx, (string)value);

      if (value is decimal)
      {
        // The decimal is built through the type-based CreateValue, so invokes are enabled on a
        // derived context; the caller's context keeps its options.
        ctx = ctx.WithAllowedInvokes();
        
        // GetBits splits the value into low, middle and high 32-bit words plus a flags word
        // holding sign and scale. For example, 1.5m gives {15, 0, 0, 65536}, with the scale 1
        // sitting in bits 16-23. Each word then becomes an int value through the primitive path.
        int[] bits = decimal.GetBits((decimal)value);
        TType decimalType = GetType(ctx, "System.Decimal");
        TValue lowBits = CreateValue(ctx, bits[0]);
        TValue midBits = CreateValue(ctx, bits[1]);
        TValue hiBits = CreateValue(ctx, bits[2]);
        TValue bitsFlags = CreateValue(ctx, bits[3]);
        return CreateValue(ctx, decimalType, lowBits, midBits, hiBits, bitsFlags);
      }

      return CreatePrimitiveValue(ctx, value);
    }
    
    public abstract TValue CreatePrimitiveValue(TContext ctx, object value);
    public abstract TValue CreateStringValue(TContext ctx, string value);
    public TValue CreateNewArray([NotNull] TContext ctx, [NotNull] TType type, int size)
    {
      TType typeofArray = GetType(ctx, "System.Array");
      TValue arrayType = CreateTypeObject(ctx, type);
      TValue arraySize = CreateValue(ctx, size);
      TValue[] versionArgs = {arrayType, arraySize};
      // Runs Array.CreateInstance(elementType, size) in the debuggee and blocks on Result for the
      // returned array.
      return Invocator.InvokeStaticMethod(ctx, typeofArray, "CreateInstance", versionArgs).Result;
    }

    public abstract TValue CreateValue(TContext ctx, TType type, params TValue[] args);
    public virtual TValue CreateArray([NotNull] TContext ctx, [NotNull] TType type, [NotNull] TValue[] values)
    {
      // The array is first allocated with the matching length, then SetArray writes the elements.
      TValue array = CreateNewArray(ctx, type, values.Length);
      SetArray(ctx, array, values);
      return array;
    }

    public abstract VoidValueRole CreateVoidRole(TContext ctx);

    [NotNull]
    public OperationResult<TValue> InvokeSync([NotNull] AsyncOperationBase<TValue> operation, int timeout)
    {
      // Waits up to timeout for the operation through the injected manager.
      return AsyncOperationManager.Invoke(operation, timeout);
    }

    public abstract IReadOnlyList<string> GetImportedExtensionMethodNamespaces(TContext ctx);

    public abstract IEnumerable<MetadataReferenceForRoslyn> GetMetadataReferencesForRoslyn(TContext ctx);

    [Injected]
    public IRuntimeInvocator<TContext, TType, TValue> Invocator { get; protected internal set; }
    public virtual bool ForceLoadType(TContext ctx, TType type)
    {
      // The default reports success without doing anything.
      return true;
    }

    #endregion

    public abstract TValue CreateByteArray(TContext ctx, byte[] values);

    public abstract void SetArray([NotNull] TContext ctx, [NotNull] TValue array, [NotNull] TValue[] values);
    #endregion

    public ILogger Logger { get; }

    public IDebuggerMethodResolver<TContext, TType> MethodResolver { get; }
  }
}
