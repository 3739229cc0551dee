/*
 * Supplies this, locals and arguments for ordinary managed frames, hiding compiler-generated
 * scaffolding unless the options ask for it. When the executing method belongs to a generated
 * type, its receiver's hoisted fields are shown in place of the receiver itself. Closure locals
 * are expanded into their hoisted variables and generated temporaries are dropped, while arguments
 * come straight from the physical adapter.
 */
using System.Collections.Generic;
using JetBrains.Util;
using MetadataLite.API;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// Extensible base for all managed values.
  /// </summary>
  /// <typeparam name="TFrame"></typeparam>
  /// <typeparam name="TContext"></typeparam>
  /// <typeparam name="TValue"></typeparam>
  public abstract class GenericFrameValuesProvider<TFrame, TContext, TValue>
    : StackFrameValuesProviderBase<TFrame, TContext, TValue>
    where TContext : EvaluationContext
    where TValue : class
  {
    protected GenericFrameValuesProvider(ILogger logger)
      : base(logger)
    {
    }

    public override bool IsApplicable(IStackFrame<TFrame> frame)
    {
      return frame is StackFrame<TFrame>;
    }

    protected override IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      var rawValues = (IFramePhysicalAdapter<TValue>)frame.PhysicalAdapter;
      var method = rawValues.Method;
      // Without method metadata the generated-type check cannot be made, so no this is reported.
      if (method == null)
        return null;

      var thisReference = rawValues.GetThis();

      var declaringType = method.DeclaringType;
      var compilerNewType = declaringType.IsGeneratedType();
      if (compilerNewType)
      {
        // In such cases it is likely that we have a compiler generated class that
        // executes within the context of a generated method in the original class
        if (options.ShowCompilerGeneratedMembers)
          return thisReference;

        if (thisReference == null)
          return null;

        return HoistedValuesExtractor.GetHoistedThisReference(thisReference, options);
      }

      return thisReference;
    }

    public override IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      var rawValuesAdapter = (IFramePhysicalAdapter<TValue>)frame.PhysicalAdapter;
      var rawVars = rawValuesAdapter.GetLocalVariables();
      var method = rawValuesAdapter.Method;

      // Hoisted variables of a generated receiver come first, ahead of the frame's own locals.
      if (method != null && method.OwnerType.IsGeneratedType())
      {
        var @this = rawValuesAdapter.GetThis();
        if (@this != null)
          foreach (var hoisted in HoistedValuesExtractor.GetHoistedVariables(@this, options))
            yield return hoisted;
      }

      foreach (var localVar in rawVars)
      {
        // A closure-reference local whose value is of a generated type is replaced by the
        // variables it hoists. Comparing with true treats an unreadable value as not generated, so
        // it falls through to the temporary check.
        if (HoistedValuesExtractor.IsClosureReferenceLocal(localVar)
          && localVar.AsObjectNoThrow(options)?.Type.IsGeneratedType() == true)
        {
          foreach (var hoisted in HoistedValuesExtractor.GetHoistedVariables(localVar, options))
            yield return hoisted;
        }
        else if (!HoistedValuesExtractor.IsGeneratedTemporaryLocal(localVar))
          yield return localVar;
      }

      // Extra compiler-generated variables are appended last, and only when the options request
      // them.
      if (options.ShowCompilerGeneratedMembers)
      {
        foreach (var compilerGeneratedVariable in rawValuesAdapter.GetCompilerGeneratedVariables())
          yield return compilerGeneratedVariable;
      }
    }

    public override IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      return ((IFramePhysicalAdapter<TValue>)frame.PhysicalAdapter).GetArguments();
    }
  }
}
