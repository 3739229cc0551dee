/*
 * Exposes a property of a debuggee object or type as a value reference, read and written by
 * invoking its getter or setter in the target process through the evaluation context. The
 * constructor resolves the module and receiver and computes the flags once. GetValue calls the
 * getter with any index arguments and caches the result, while SetValue calls the setter and drops
 * that cache. For indexers, the index values also form the displayed name.
 */
using System;
using System.Linq;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Win32;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;

namespace Mono.Debugging.Win32
{
  internal class PropertyReference : ValueReference<CorEvaluationContext, ICorDebugType, ICorValue>
  {
    private readonly IMetadataProperty prop;
    private readonly ICorValue thisobj;
    private readonly ICorValue[] index;
    private readonly ICorDebugModule module;
    private readonly ICorDebugType declaringType;
    private readonly ObjectValueFlags flags;

    public PropertyReference(CorObjectAdaptor adapter, CorEvaluationContext ctx, IMetadataProperty prop,
      ICorValue thisobj, ICorDebugType declaringType)
      : this(adapter, ctx, prop, thisobj, declaringType, null)
    {
    }

    public PropertyReference(CorObjectAdaptor adapter, CorEvaluationContext ctx, IMetadataProperty prop,
      ICorValue thisobj, ICorDebugType declaringType, ICorValue[] index)
      : base(adapter, ctx)
    {
      this.prop = prop;
      this.declaringType = declaringType;
      // Accessor tokens are resolved into functions in this module, for both reads and writes.
      this.module = declaringType.GetCorTypeModule(ctx);
      this.index = index;
      // Static accessors take no receiver, so RuntimeInvoke then gets null instead of an instance.
      // A write-only property is told by its setter.
      if (!(prop.Getter ?? prop.Setter).IsStatic) this.thisobj = thisobj;
      flags = GetFlags(prop);
    }

    public override ICorDebugType Type
    {
      get
      {
        CorDebugUtil.AssertMTA();
        var metadataMethod = prop.Getter;
        // A write-only property has no readable type, so null is returned.
        if (metadataMethod == null) return null;
        // Without target invocation, the type is built from the property's declared metadata type,
        // constructed with the declaring type's type arguments. Otherwise the getter is run and
        // the exact runtime type of its result is used, which can be a subtype.
        if (!Context.Options.AllowTargetInvoke)
        {
          var typeArgs = declaringType.TypeParametersOnlyObject();
          return prop.Type.ConstructCorType(typeArgs, Adapter.EmptyTypeArray, Context);
        }
        return Value.Value.GetExactType();
      }
    }

    public override ICorDebugType DeclaringType
    {
      get { return declaringType; }
    }

    /// <summary>
    /// Built once per reference, so later reads reuse this wrapper instead of starting a new getter
    /// call; a set drops it, so the next read calls the getter again.
    /// </summary>
    private ICorValue cachedValue;
    public override ICorValue GetValue(CorEvaluationContext ctx)
    {
      if (cachedValue != null) return cachedValue;
      cachedValue = CorValue.Create(() =>
      {
        CorDebugUtil.AssertMTA();
        var adapter = (CorObjectAdaptor) Adapter;
        var metadataMethod = prop.Getter;
        if (metadataMethod == null) return null;
        var typeArgs = declaringType.TypeParametersOnlyObject();
        var args = new ICorDebugValue[0];
        // Each index value is converted to the type of the getter parameter at the same position.
        // A property without an index keeps an empty argument list.
        if (index != null)
        {
          args = new ICorDebugValue[index.Length];
          var prms = metadataMethod.Parameters;
          for (int i = 0; i < index.Length; i++)
            args[i] = adapter.ConvertArgIfNeeded(ctx, index[i], prms[i].Type, typeArgs.ConstructMetadataTypes(ctx.Session), CorMetadataUtil.EmptyMetadataTypes).Value;
        }
        var function = module.GetFunctionFromToken(metadataMethod.Token.Value);
        return ctx.RuntimeInvoke(CorMethodCall.FunctionOrClass.FromFunction(function), typeArgs, thisobj != null ? thisobj.Value : null, args);
      });
      return cachedValue;
    }

    public override void SetValue(CorEvaluationContext ctx, ICorValue value)
    {
      CorDebugUtil.AssertMTA();
      var adapter = (CorObjectAdaptor) Adapter;
      var metadataMethod = prop.Setter;
      if (metadataMethod == null)
      {
        throw new InvalidOperationException("Property is read only");
      }

      var function = module.GetFunctionFromToken(metadataMethod.Token.Value);
      var args = new ICorDebugValue[0];
      var @params = metadataMethod.Parameters;
      var typeArgs = declaringType.TypeParametersOnlyObject();
      // The setter receives the index values followed by the new value, so the array has one extra
      // slot. For example, a two-index indexer sends three arguments, and the last is converted to
      // the setter's final parameter type.
      if (index != null)
      {
        args = new ICorDebugValue[index.Length+1];
        for (int i = 0; i < index.Length; i++)
          args[i] = adapter.ConvertArgIfNeeded(ctx,index[i],@params[i].Type,typeArgs.ConstructMetadataTypes(ctx.Session),CorMetadataUtil.EmptyMetadataTypes).Value;
      } 
      else
        args = new ICorDebugValue[1];
      args[args.Length - 1] = adapter.ConvertArgIfNeeded(ctx,value,@params[@params.Length - 1].Type,typeArgs.ConstructMetadataTypes(ctx.Session),CorMetadataUtil.EmptyMetadataTypes).Value;
      ctx.RuntimeInvoke(CorMethodCall.FunctionOrClass.FromFunction(function), typeArgs, thisobj != null ? thisobj.Value : null, args);
      // The cache is cleared only after the setter returns, so a set that throws leaves the
      // previous cached value in place.
      cachedValue = null;
    }

    public override ICorValue Value
    {
      get { return GetValue(Context); }
      set { SetValue(Context, value); }
    }

    public override string Name
    {
      get
      {
        CorDebugUtil.AssertMTA();
        if (index != null)
        {
          var str = new System.Text.StringBuilder("[");
          foreach (var idx in index)
          {
            // The builder holds only "[" before the first index, so commas go only between items:
            // indices 1 and 2 give "[1,2]".
            if (str.Length > 1) str.Append(",");

            str.Append(Adapter.Session.DefaultEvaluator.TargetObjectToExpression(Context, idx));
          }
          str.Append("]");
          return str.ToString();
        }

        return prop.Name;
      }
    }

    /// <summary>
    /// Accessibility is taken from the getter, or from the setter when there is no getter. A
    /// missing setter adds ReadOnly, and a static accessor adds Global. FamilyAndAssembly maps to
    /// Internal alone, while FamilyOrAssembly maps to both Protected and Internal. For example, a
    /// public static get-only property gets Property, ReadOnly, Global and Public.
    /// </summary>
    internal static ObjectValueFlags GetFlags(IMetadataProperty prop)
    {
      var flags = ObjectValueFlags.Property;
      var getter = prop.Getter;
      var setter = prop.Setter;
      var attrMethod = getter ?? setter;
      if (setter == null)
        flags |= ObjectValueFlags.ReadOnly;
      if (attrMethod.IsStatic)
        flags |= ObjectValueFlags.Global;
      if (attrMethod.IsFamilyAndAssembly)
        flags |= ObjectValueFlags.Internal;
      else if (attrMethod.IsFamilyOrAssembly)
        flags |= ObjectValueFlags.Protected | ObjectValueFlags.Internal;
      else if (attrMethod.IsFamily)
        flags |= ObjectValueFlags.Protected;
      else if (attrMethod.IsPublic)
        flags |= ObjectValueFlags.Public;
      else
        flags |= ObjectValueFlags.Private;
      return flags;
    }

    public override ObjectValueFlags Flags
    {
      get { return flags; }
    }

    /// <summary>
    /// Reading a property runs code in the debuggee, so it is allowed only when the options permit
    /// target invocation and SafeToEvaluate holds.
    /// </summary>
    protected override bool CanEvaluate(IEvaluationOptions options)
    {
      return options.AllowTargetInvoke && SafeToEvaluate;
    }
  }
}
