/*
 * Evaluates a parsed C# expression against a paused debuggee stack frame by walking its Roslyn
 * syntax tree, one visit method per supported node kind. Each visit returns a TreeVisitorResult
 * that is a value (RoleResult), a type (TypeResult) or a namespace name (NamespaceResult), and
 * member names are resolved relative to that result through GetChild. Primitive arithmetic runs in
 * the evaluator through C# dynamic dispatch. User operators, equality, method calls, constructors
 * and enum building are resolved and invoked in the debuggee through the adapter. A ContextHelper
 * built once per visitor is shared by every result it creates, and a per-visitor cache holds
 * values for lambda syntax nodes that are compiled before the surrounding cast or call is visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.Primitives;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.OverloadResolution;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.Evaluation.TreeVisitor.LambdaCompilation;
using MetadataLite.API;

using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.FrameWork.ReifiedTypeContracts;
using Mono.Debugging.Evaluation.FrameWork.ReifiedTypeContracts.ExpressionContracts;
using Mono.Debugging.Metadata.Helpers;
using TypeSystem;
using TypeSystem.KnownTypes;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using RuntimeBinding=Microsoft.CSharp.RuntimeBinder;

using Location = Microsoft.CodeAnalysis.Location;

namespace Mono.Debugging.Evaluation.TreeVisitor
{
  /// <summary>
  /// TContext is the evaluation context, TType the adapter's type handle and TValue the debuggee
  /// value handle. Subexpressions are always visited through AcceptVisitorIfNeeded rather than
  /// Accept, except in a few argument loops.
  /// </summary>
  internal class NRefactoryExpressionEvaluatorVisitor<TContext, TType, TValue> :
    CSharpSyntaxVisitor<NRefactoryExpressionEvaluatorVisitor<TContext, TType, TValue>.TreeVisitorResult>
    where TContext : EvaluationContext
    where TType : class
    where TValue : class
  {
    /// <summary>
    /// Consulted only at the end of VisitIdentifierName, to retry a name under each imported
    /// namespace.
    /// </summary>
    private readonly IImportedNamespacesProvider myNamespacesProvider;
    /// <summary>
    /// Passed into every result this visitor creates, so all results share one context, adapter and
    /// facade.
    /// </summary>
    private readonly ContextHelper myContext;
    

    /// <summary>
    /// Filled by AddRangeToCache with compiled lambda values and by AddOrUpdateValueToCache;
    /// entries stay until ClearCache is called.
    /// </summary>
    private readonly Dictionary<ExpressionSyntax, TreeVisitorResult> myCachedValues =
      new Dictionary<ExpressionSyntax, TreeVisitorResult>();

    public NRefactoryExpressionEvaluatorVisitor(IObjectValueAdaptor<TContext, TType, TValue> adapter, TContext ctx,
      IValueServicesFacade<TValue> facade, IImportedNamespacesProvider namespacesProvider)
    {
      myContext = new ContextHelper(ctx, adapter, facade);
      myNamespacesProvider = namespacesProvider;
    }

    /// <summary>
    /// Returned rather than thrown so callers write "throw ParseError(...)", which lets the
    /// compiler see that the path ends.
    /// </summary>
    [NotNull]
    private static Exception ParseError([NotNull] string message, params object[] args)
    {
      return new EvaluatorException(message, args);
    }

    /// <summary>
    /// Same pattern as ParseError: the caller throws the returned exception.
    /// </summary>
    [NotNull]
    private static Exception NotSupported()
    {
      return new NotSupportedExpressionException();
    }

    /// <summary>
    /// Produces the source text of the type with one leading "global::" removed, e.g.
    /// "global::System.Int32" becomes "System.Int32"; used for error messages and namespace names.
    /// </summary>
    [NotNull]
    private static string ResolveTypeName([NotNull] TypeSyntax type)
    {
      var result = type.ToString();
      if (result.StartsWith("global::", StringComparison.Ordinal))
      {
        result = result.Substring("global::".Length);
      }

      return result;
    }

    /// <summary>
    /// The operand is dynamic, so the operator is chosen for the boxed primitive's runtime type.
    /// originChangedValue is set only by the four increment and decrement cases; it is the value
    /// the caller must write back. With v = 5, PreIncrement returns 6 and sets 6, while
    /// PostIncrement returns 5 and sets 6.
    /// </summary>
    [CanBeNull]
    private static object EvaluateUnaryOperation(SyntaxKind syntaxKind, dynamic v, out object originChangedValue)
    {
      originChangedValue = null;
      try
      {
        switch (syntaxKind)
        {
          case SyntaxKind.LogicalNotExpression:
            return !v;
          case SyntaxKind.BitwiseNotExpression:
            return ~v;
          case SyntaxKind.UnaryMinusExpression:
            return -v;
          case SyntaxKind.UnaryPlusExpression:
            return +v;
          case SyntaxKind.PreIncrementExpression:
            originChangedValue = ++v;
            return originChangedValue;
          case SyntaxKind.PreDecrementExpression:
            originChangedValue = --v;
            return originChangedValue;
          case SyntaxKind.PostIncrementExpression:
            // The original is captured before v++ so the postfix form can return the old value
            // while still reporting the new one.
            var postIncOrigin = v;
            v++;
            originChangedValue = v;
            return postIncOrigin;
          case SyntaxKind.PostDecrementExpression:
            var postDecOrigin = v;
            v--;
            originChangedValue = v;
            return postDecOrigin;
          case SyntaxKind.AddressOfExpression:
            throw ParseError("Operator * is not supported");
          case SyntaxKind.PointerIndirectionExpression:
            throw ParseError("Operator & is not supported");
          case SyntaxKind.AwaitExpression:
            throw ParseError("Operator 'await' is not supported");
          default:
            // Reached only for kinds that neither prefix nor postfix visits map here.
            throw new ArgumentOutOfRangeException(string.Format("Unsupported unary operation '{0}'", syntaxKind));
        }
      }
      catch (RuntimeBinding.RuntimeBinderException e)
      {
        // The binder throws when the operator does not exist for the runtime type, e.g. "!"
        // applied to an int; this becomes an evaluator error.
        throw ParseError(e.Message);
      }
    }

    /// <summary>
    /// Both operands are boxed CLR primitives and dynamic applies C# rules to their runtime types:
    /// int 7 / int 2 gives 3, int + double gives a double, and comparisons give a bool. Failures
    /// are rethrown as synthetic exceptions, shown like exceptions thrown by the debuggee.
    /// </summary>
    [CanBeNull]
    private static object EvaluateBinaryOperation(SyntaxKind op, [CanBeNull] dynamic v1, [CanBeNull] dynamic v2)
    {
      try
      {
        switch (op)
        {
          case SyntaxKind.BitwiseAndExpression:
            return v1 & v2;
          case SyntaxKind.BitwiseOrExpression:
            return v1 | v2;
          case SyntaxKind.LogicalAndExpression:
            // Both operands have already been evaluated when this runs, so these two cases never
            // short-circuit.
            return v1 && v2;
          case SyntaxKind.LogicalOrExpression:
            return v1 || v2;
          case SyntaxKind.ExclusiveOrExpression:
            return v1 ^ v2;
          case SyntaxKind.GreaterThanExpression:
            return v1 > v2;
          case SyntaxKind.GreaterThanOrEqualExpression:
            return v1 >= v2;
          case SyntaxKind.EqualsExpression:
            return v1 == v2;
          case SyntaxKind.NotEqualsExpression:
            return v1 != v2;
          case SyntaxKind.LessThanExpression:
            return v1 < v2;
          case SyntaxKind.LessThanOrEqualExpression:
            return v1 <= v2;
          case SyntaxKind.AddExpression:
            return v1 + v2;
          case SyntaxKind.SubtractExpression:
            return v1 - v2;
          case SyntaxKind.MultiplyExpression:
            return v1 * v2;
          case SyntaxKind.DivideExpression:
            return v1 / v2;
          case SyntaxKind.ModuloExpression:
            return v1 % v2;
          case SyntaxKind.LeftShiftExpression:
            return v1 << v2;
          case SyntaxKind.RightShiftExpression:
            return v1 >> v2;
          case SyntaxKind.CoalesceExpression:
            // Gives v1 unless it is null, in which case v2.
            return v1 ?? v2;
          
          default:
            throw new ArgumentOutOfRangeException(string.Format("Unsupported binary operation '{0}'", op));
        }
      }
      catch (RuntimeBinding.RuntimeBinderException e)
      {
        // A binder failure, e.g. adding a bool to an int, is reported under the exception name
        // "RuntimeBinderException".
        throw new SyntheticEvaluatorExceptionThrownException("RuntimeBinderException", e.Message);
      }
      catch (DivideByZeroException e)
      {
        // Integer or decimal division or modulo by zero lands here; floating point division by
        // zero does not throw and yields an infinity or NaN.
        throw new SyntheticEvaluatorExceptionThrownException("DivideByZeroException", e.Message);
      }
    }

    /// <summary>
    /// Decides == or != for values that are not handled as primitives. Two nulls are equal and one
    /// null makes them unequal. Otherwise the static op_Equality or op_Inequality is looked up on
    /// the left type, then the right type, and as a last resort Object.Equals for value types or
    /// Object.ReferenceEquals for others, and the found method is invoked in the debuggee.
    /// </summary>
    private bool CheckEquality(bool negate, [NotNull] RoleResult value1, [NotNull] RoleResult value2)
    {
      var t1 = value1.Type;
      var t2 = value2.Type;

      // Check for null things
      if (value1.IsNull && value2.IsNull)
      {
        return !negate;
      }

      if (value1.IsNull || value2.IsNull)
      {
        return negate;
      }

      // Check type-specific operator
      var method = negate ? "op_Inequality" : "op_Equality";

      // These are the argument types used for overload matching; the generic argument list passed
      // alongside is always empty.
      var typeArgs = new[] {t1, t2};
      var args = new[] {value1.Value, value2.Value};

      var resolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, method, t1,
        myContext.Adapter.EmptyTypeArray, typeArgs, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
      if (ResolutionResultEx.IsSuccess(resolutionResult))
      {
        // A user-defined op_Inequality already computes the requested sense, so no inversion is
        // applied to its result.
        negate = false;
      }
      else
      {
        // Try with second object
        resolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, method, t2,
          myContext.Adapter.EmptyTypeArray, typeArgs, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        if (ResolutionResultEx.IsSuccess(resolutionResult))
        {
          negate = false;
        }
        else
        {
          // Check if we could use 'Object.Equals' or 'Object.ReferenceEquals'
          method = myContext.Adapter.IsValueType(t1) ? "Equals" : "ReferenceEquals";
          var tObj = myContext.GetType("System.Object");
          resolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, method, tObj,
            myContext.Adapter.EmptyTypeArray, typeArgs, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        }
      }

      // If none of the lookups succeeded, ToStaticCallInfo receives the failed resolution as is.
      var result = myContext.Adapter.Invocator.RuntimeInvoke(myContext.Context,
        resolutionResult.ToStaticCallInfo(args)).Result;
      // The debuggee's returned value is wrapped so it can be read back as a bool in the
      // evaluator.
      var primitive = myContext.CreateSimpleValueReference(result).AsPrimitive(myContext.Options).GetPrimitive<bool>();
      // negate stays true only for the Object.Equals or ReferenceEquals fallback, which computes
      // equality, so its result is inverted for !=.
      return negate ? !primitive : primitive;
    }

    /// <summary>
    /// Maps the syntax kind to the CLI operator method name, e.g. AddExpression to op_Addition,
    /// then looks for a public static method with that name and both operand types, first on the
    /// left type and then on the right type, and invokes it in the debuggee. Kinds with no mapping,
    /// such as &amp;&amp; or ??, and failed lookups both give the same error.
    /// </summary>
    private TreeVisitorResult EvaluateOverloadedOperator(SyntaxKind op, [NotNull] RoleResult value1,
      [NotNull] RoleResult value2)
    {
      var t1 = value1.Type;
      var t2 = value2.Type;

      var args = new[] {value1.Value, value2.Value};
      var typeArgs = new[] {t1, t2};

      string method;
      switch (op)
      {
        case SyntaxKind.BitwiseAndExpression:
          method = "op_BitwiseAnd";
          break;
        case SyntaxKind.BitwiseOrExpression:
          method = "op_BitwiseOr";
          break;
        case SyntaxKind.ExclusiveOrExpression:
          method = "op_ExclusiveOr";
          break;
        case SyntaxKind.GreaterThanExpression:
          method = "op_GreaterThan";
          break;
        case SyntaxKind.GreaterThanOrEqualExpression:
          method = "op_GreaterThanOrEqual";
          break;
        case SyntaxKind.EqualsExpression:
          method = "op_Equality";
          break;
        case SyntaxKind.NotEqualsExpression:
          method = "op_Inequality";
          break;
        case SyntaxKind.LessThanExpression:
          method = "op_LessThan";
          break;
        case SyntaxKind.LessThanOrEqualExpression:
          method = "op_LessThanOrEqual";
          break;
        case SyntaxKind.AddExpression:
          method = "op_Addition";
          break;
        case SyntaxKind.SubtractExpression:
          method = "op_Subtraction";
          break;
        case SyntaxKind.MultiplyExpression:
          method = "op_Multiply";
          break;
        case SyntaxKind.DivideExpression:
          method = "op_Division";
          break;
        case SyntaxKind.ModuloExpression:
          method = "op_Modulus";
          break;
        case SyntaxKind.LeftShiftExpression:
          method = "op_LeftShift";
          break;
        case SyntaxKind.RightShiftExpression:
          method = "op_RightShift";
          break;
        default:
          method = null;
          break;
      }

      if (method == null)
      {
        throw ParseError("Invalid operands in binary operator.");
      }

      var resolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, method, t1,
        myContext.Adapter.EmptyTypeArray, typeArgs, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
      if (!ResolutionResultEx.IsSuccess(resolutionResult))
      {
        resolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, method, t2,
          myContext.Adapter.EmptyTypeArray, typeArgs, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
      }

      if (!ResolutionResultEx.IsSuccess(resolutionResult))
      {
        throw ParseError("Invalid operands in binary operator.");
      }

      var result = myContext.Adapter.Invocator.RuntimeInvoke(myContext.Context,
        resolutionResult.ToStaticCallInfo(args)).Result;
      // The debuggee's return value becomes a new value result.
      return myContext.CreateRoleResult(result);
    }

    /// <summary>
    /// The right side arrives unevaluated so &amp;&amp; and || can skip it. The other operators go
    /// through fixed stages in order: nullable unwrapping, string operators, equality and user
    /// operators for non-primitive values, bool operators, then enum and primitive arithmetic. The
    /// first stage that returns decides the result.
    /// </summary>
    private TreeVisitorResult EvaluateBinaryOperatorExpression(SyntaxKind op, TreeVisitorResult left,
      ExpressionSyntax rightExp)
    {
      var srcRole = left.AsRole;
      RoleResult dstRole;

      if (op == SyntaxKind.LogicalAndExpression)
      {
        // AsPrimitiveSafe and GetPrimitiveSafe yield null instead of throwing for a non-bool
        // value, so HasValue tells whether the left side is a bool.
        var v1 = srcRole.Reference.AsPrimitiveSafe(myContext.Context.Options)
          ?.GetPrimitiveSafe<bool>();
        if (!v1.HasValue)
        {
          throw ParseError("Left operand of logical And must be a boolean.");
        }

        // Short evaluation
        if (!v1.Value)
        {
          return myContext.CreateBoolRoleResult(false);
        }

        var v2 = rightExp.AcceptVisitorIfNeeded(this).AsRole;
        // The right side is accepted only if its type name is exactly System.Boolean, and its
        // value then becomes the result.
        if (v2 == null || myContext.Adapter.GetTypeName(myContext.Context, v2.Type) != "System.Boolean")
        {
          throw ParseError("Right operand of logical And must be a boolean.");
        }

        return v2;
      }

      if (op == SyntaxKind.LogicalOrExpression)
      {
        var v1 = srcRole.Reference.AsPrimitiveSafe(myContext.Context.Options)
          ?.GetPrimitiveSafe<bool>();
        if (!v1.HasValue)
        {
          throw ParseError("Left operand of logical Or must be a boolean.");
        }

        // Short evaluation
        if (v1.Value)
        {
          // A true left side skips the right side, mirroring the && case above.
          return myContext.CreateBoolRoleResult(true);
        }

        var v2 = rightExp.AcceptVisitorIfNeeded(this).AsRole;
        if (v2 == null || myContext.Adapter.GetTypeName(myContext.Context, v2.Type) != "System.Boolean")
        {
          throw ParseError("Right operand of logical Or must be a boolean.");
        }

        return v2;
      }

      // From here on the right side is evaluated exactly once, after the left.
      dstRole = rightExp.AcceptVisitorIfNeeded(this).AsRole;

      // Handle null equality
      if (srcRole.IsNullable && srcRole.IsNotNull)
      {
        if (dstRole.IsNull)
        {
          if (op == SyntaxKind.EqualsExpression)
          {
            return myContext.CreateBoolRoleResult(false);
          }

          if (op == SyntaxKind.NotEqualsExpression)
          {
            return myContext.CreateBoolRoleResult(true);
          }
        }

        srcRole = myContext.GetNullableValue(srcRole);
      }

      // Mirror of the nullable handling for the right operand, checked against the possibly
      // unwrapped left side.
      if (dstRole.IsNullable && dstRole.IsNotNull)
      {
        if (srcRole.IsNull)
        {
          if (op == SyntaxKind.EqualsExpression)
          {
            return myContext.CreateBoolRoleResult(false);
          }

          if (op == SyntaxKind.NotEqualsExpression)
          {
            return myContext.CreateBoolRoleResult(true);
          }
        }

        dstRole = myContext.GetNullableValue(dstRole);
      }

      // Handle string stuff
      if (srcRole.IsString || dstRole.IsString)
      {
        string strRes = null;
        switch (op)
        {
          case SyntaxKind.AddExpression:
            if (!srcRole.IsNull && !dstRole.IsNull)
            {
              strRes = srcRole.AsString + dstRole.AsString;
            }
            else if (!srcRole.IsNull)
            {
              strRes = srcRole.AsString;
            }
            else if (!dstRole.IsNull)
            {
              strRes = dstRole.AsString;
            }

            return myContext.CreateStringRoleResult(strRes);
          case SyntaxKind.EqualsExpression:
            // Equality is on text content, and only when each side is a string or null; otherwise
            // the switch breaks and later stages handle the operands.
            if ((srcRole.IsNull || srcRole.IsString) && (dstRole.IsNull || dstRole.IsString))
            {
              return myContext.CreateBoolRoleResult(srcRole.AsString == dstRole.AsString);
            }

            break;
          case SyntaxKind.NotEqualsExpression:
            if ((srcRole.IsNull || srcRole.IsString) && (dstRole.IsNull || dstRole.IsString))
            {
              return myContext.CreateBoolRoleResult(srcRole.AsString != dstRole.AsString);
            }

            break;
        }
      }

      // Values that are null or neither primitive nor enum, such as class or struct instances, use
      // CheckEquality for == and != and user operators for everything else. A null operand with
      // any other operator breaks out and meets the invalid-operand error below.
      if (srcRole.IsNull || (!srcRole.IsPrimitive && !srcRole.IsEnum))
      {
        // Handle equality - first need to check if it's not a primitive operation
        switch (op)
        {
          case SyntaxKind.EqualsExpression:
            return myContext.CreateBoolRoleResult(CheckEquality(false, srcRole, dstRole));
          case SyntaxKind.NotEqualsExpression:
            return myContext.CreateBoolRoleResult(CheckEquality(true, srcRole, dstRole));
          default:
            if (!srcRole.IsNull && !dstRole.IsNull)
            {
              return EvaluateOverloadedOperator(op, srcRole, dstRole);
            }

            break;
        }
      }

      // Check xor stuff
      var b1 = srcRole.Reference.AsPrimitiveSafe(myContext.Context.Options)?.GetPrimitiveSafe<bool>();
      var b2 = dstRole.Reference.AsPrimitiveSafe(myContext.Context.Options)?.GetPrimitiveSafe<bool>();
      if (b1.HasValue && b2.HasValue)
      {
        switch (op)
        {
          case SyntaxKind.ExclusiveOrExpression:
            return myContext.CreateBoolRoleResult(b1.Value ^ b2.Value);
          case SyntaxKind.EqualsExpression:
            return myContext.CreateBoolRoleResult(b1.Value == b2.Value);
          case SyntaxKind.NotEqualsExpression:
            return myContext.CreateBoolRoleResult(b1.Value != b2.Value);
        }
      }

      // Any null or bool operand that reaches this point has no supported operator left, e.g. true
      // & false or a null left side with +.
      if (srcRole.IsNull || dstRole.IsNull || srcRole.FullName == typeof(bool).FullName ||
          dstRole.FullName == typeof(bool).FullName)
      {
        throw ParseError("Invalid operands in binary operator.");
      }

      // Handle enum
      var isEnumBitwiseOp = srcRole.IsEnum && dstRole.IsEnum && (op == SyntaxKind.BitwiseOrExpression ||
                                                                 op == SyntaxKind.BitwiseAndExpression);
      var newLeft = srcRole;
      var newRight = dstRole;
      if (srcRole.IsEnum)
      {
        newLeft = myContext.CreatePrimitiveRoleResult(srcRole.EnumValue);
      }

      if (dstRole.IsEnum)
      {
        newRight = myContext.CreatePrimitiveRoleResult(dstRole.EnumValue);
      }

      if (newLeft.IsPrimitive && newRight.IsPrimitive)
      {
        // Both operands are unboxed CLR primitives here, so EvaluateBinaryOperation's C# promotion
        // rules decide the result type.
        dynamic result = EvaluateBinaryOperation(op,
          newLeft.Reference.AsPrimitive(myContext.Context.Options).GetPrimitive(),
          newRight.Reference.AsPrimitive(myContext.Context.Options).GetPrimitive());
        if (isEnumBitwiseOp)
        {
          // The bitwise result is widened to long so it can be rebuilt as an enum.
          long cvt = Convert.ToInt64(result);
          return myContext.CreateEnumRoleResult(srcRole.ReifiedType, cvt);
        }
        
        return myContext.CreatePrimitiveRoleResult(result);
      }

      throw ParseError("Invalid operands in binary operator");
    }

    /// <summary>
    /// Builds the dotted CLR name of a member-access chain by recursing into its left side, so
    /// A.B.C becomes "A.B" + ".C". A generic right-hand name adds a backtick and its arity, e.g.
    /// List&lt;int&gt; becomes "List`1" with int appended to args. Any leftmost expression that is
    /// not a simple name, such as a call or a literal, gives null.
    /// </summary>
    [CanBeNull]
    private string ResolveType(MemberAccessExpressionSyntax mre, List<TType> args)
    {
      string objectRefName;
      var memberAccessExpressionSyntax = mre.Expression as MemberAccessExpressionSyntax;

      if (memberAccessExpressionSyntax != null)
      {
        objectRefName = ResolveType(memberAccessExpressionSyntax, args);
      }
      else if (mre.Expression is SimpleNameSyntax identifier)
      {
        objectRefName = identifier.Identifier.Text;
      }
      else
      {
        return null;
      }

      // The `N arity suffix and the type arguments come from a generic name on the right of the
      // dot. Arguments are appended to args in source order, and null is returned as soon as one
      // cannot be resolved or the leftmost part is not a name.
      var fullname = objectRefName + "." + mre.Name.Identifier.Text;
      if (mre.Name is GenericNameSyntax genericNameSyntax)
      {
        var types = genericNameSyntax.TypeArgumentList.Arguments;
        if (types.Count > 0)
        {
          fullname += "`" + types.Count.ToString();
          foreach (var argument in types)
          {
            var type = argument.Resolve(myContext.Adapter, myContext.Context);
            if (type == null)
            {
              return null;
            }

            args.Add(type);
          }
        }
      }

      return fullname;
    }

    /// <summary>
    /// Builds the name and resolves it as a generic instantiation when type arguments were
    /// collected, otherwise as a plain type. Returns null when the name cannot be built or a type
    /// argument cannot be resolved; otherwise it returns whatever the adapter lookup gives.
    /// </summary>
    [CanBeNull]
    private TType ResolveType(MemberAccessExpressionSyntax mre)
    {
      var typeArgs = new List<TType>();
      var name = ResolveType(mre, typeArgs);
      if (name == null)
      {
        return null;
      }

      if (typeArgs.Count > 0)
      {
        return myContext.Adapter.GetType(myContext.Context, name, typeArgs.ToArray());
      }

      return myContext.Adapter.GetType(myContext.Context, name);
    }

    /// <summary>
    /// Lets outside code look up a previously stored value for a syntax node.
    /// </summary>
    public bool TryGetValueFromCache([NotNull] ExpressionSyntax expr, out TreeVisitorResult value)
    {
      return myCachedValues.TryGetValue(expr, out value);
    }

    /// <summary>
    /// Overwrites any earlier value stored for the same node.
    /// </summary>
    public void AddOrUpdateValueToCache([NotNull] ExpressionSyntax expr, [NotNull] TreeVisitorResult value)
    {
      myCachedValues[expr] = value;
    }

    /// <summary>
    /// Drops every cached value, including compiled lambdas.
    /// </summary>
    public void ClearCache()
    {
      myCachedValues.Clear();
    }

    /// <summary>
    /// The right side must resolve to a type. A null left side, or one that is not an instance of
    /// that type, yields a null reference typed as the target, and a matching value is returned
    /// unchanged. No numeric or user conversion is attempted, so a boxed int tested "as long" gives
    /// null.
    /// </summary>
    [NotNull]
    public TreeVisitorResult VisitAsExpression([NotNull] BinaryExpressionSyntax asExpression)
    {
      var type = asExpression.Right.AcceptVisitorIfNeeded(this).AsType;
      if (type == null)
      {
        throw ParseError("Invalid type in cast.");
      }

      var leftResult = asExpression.Left.AcceptVisitorIfNeeded(this).AsRole;
      if (leftResult.IsNull)
      {
        return myContext.CreateRoleResult(myContext.Facade.ValueFactory.CreateNullReference(myContext.Context.StackFrame, myContext.Context.Options, type.ReifiedType.MetadataType));
      }

      if (leftResult.IsInstanceOf(type))
      {
        return leftResult;
      }

      return myContext.CreateRoleResult(myContext.Facade.ValueFactory.CreateNullReference(myContext.Context.StackFrame, myContext.Context.Options, type.ReifiedType.MetadataType));

    }

    /// <summary>
    /// Roslyn models "as" and "is" as binary expressions, so they are split off first. For the
    /// other kinds only the left side is evaluated here and the right side is passed on as syntax.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitBinaryExpression([NotNull] BinaryExpressionSyntax binaryOperatorExpression)
    {
      if (binaryOperatorExpression.Kind() == SyntaxKind.AsExpression)
      {
        return VisitAsExpression(binaryOperatorExpression);
      }

      if (binaryOperatorExpression.Kind() == SyntaxKind.IsExpression)
      {
        return VisitIsExpression(binaryOperatorExpression);
      }

      var left = binaryOperatorExpression.Left.AcceptVisitorIfNeeded(this);
      return EvaluateBinaryOperatorExpression(binaryOperatorExpression.Kind(), left, binaryOperatorExpression.Right);
    }

    /// <summary>
    /// Converts a primitive or enum value to a primitive or enum target type through
    /// ClrArithmetic.Conv. Null means no conversion was made: the value has the same type already,
    /// or it is not a primitive or enum. Callers then use the original value. implicitAllowedOnly
    /// is true for assignment, where converting between an enum and another type is refused.
    /// </summary>
    [CanBeNull]
    private RoleResult TryConvert(TreeVisitorResult sourceValueResult, IReifiedType<TValue> targetType,
      bool implicitAllowedOnly)
    {
      var valueResult = sourceValueResult.AsRole;
      if (valueResult != null && (valueResult.IsPrimitive || valueResult.IsEnum))
      {
        var valueType = valueResult.ReifiedType.MetadataType;
        if (valueType.Equals(targetType.MetadataType))
        {
          // Null here means "already the target type", so the caller uses the value unchanged.
          return null;
        }

        // This check covers enums only; any numeric pair, wider or narrower, goes on to the
        // conversion below.
        if ((valueType.IsEnum || targetType.MetadataType.IsEnum) && implicitAllowedOnly)
        {
          throw ParseError(string.Format("Cannot implicitly convert {0} to {1}", valueType.FullName,
            targetType.MetadataType.FullName));
        }

        var primitiveValue = GetPrimitiveValue(valueResult);
        if (targetType.MetadataType.IsEnum)
        {
          try
          {
            // The value is converted to a 64-bit integer first, because building an enum in the
            // debuggee takes a long.
            var convertedValue =
              (long) ClrArithmetic.Instance.Conv(primitiveValue, ElementType.I8);
            return myContext.CreateEnumRoleResult(targetType, convertedValue);
          }
          catch (Exception e)
          {
            // Conversion failures, e.g. an overflowing or invalid conversion, surface as synthetic
            // exceptions named after the thrown .NET type.
            throw new SyntheticEvaluatorExceptionThrownException(e.GetType().FullName, e.Message);
          }
        }

        try
        {
          var elementType = targetType.MetadataType.GetMetadataElementType();
          // The target's metadata element type picks the CLR conversion, e.g. int 3 cast to double
          // gives 3.0.
          var convertedValue = ClrArithmetic.Instance.Conv(primitiveValue, elementType);
          return myContext.CreatePrimitiveRoleResult(convertedValue);
        }
        catch (Exception e)
        {
          throw new SyntheticEvaluatorExceptionThrownException(e.GetType().FullName, e.Message);
        }
      }

      return null;
    }

    /// <summary>
    /// The target type is resolved first, then the operand. An operand that is already an instance
    /// of the target is returned as is. An enum target accepts enum or primitive operands through
    /// their long value, and other primitives go through TryConvert. Anything else raises a
    /// synthetic InvalidCastException, as a failed cast in the debuggee would.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitCastExpression([NotNull] CastExpressionSyntax castExpression)
    {
      // Used only for enum targets; e.g. the primitive 2 cast to an enum becomes that enum with
      // value 2.
      long GetValueAsLong(RoleResult roleResult)
      {
        return Convert.ToInt64(GetPrimitiveValue(roleResult));
      }

      var targetTypeResult = castExpression.Type.AcceptVisitorIfNeeded(this).AsType;
      if (targetTypeResult == null)
      {
        throw ParseError("Invalid type in cast.");
      }

      // The lambda is compiled and cached before the operand is visited, because this visitor has
      // no visit method for lambda syntax and DefaultVisit would throw for it.
      if (ExpressionHelper.IsLambda(castExpression.Expression))
      {
        var lambdaCompilationResult = CastExpressionLambdaCompiler<TContext, TType, TValue>
          .Compile(myContext.Adapter, myContext.Context, this, castExpression);
        ProcessLambdaCompilationResult(lambdaCompilationResult);
      }

      var arg = castExpression.Expression.AcceptVisitorIfNeeded(this);
      if (arg.AsRole.IsInstanceOf(targetTypeResult))
      {
        return arg;
      }

      if (targetTypeResult.IsEnum)
      {
        if (arg.AsRole.IsEnum || arg.AsRole.IsPrimitive)
        {
          var value = GetValueAsLong(arg.AsRole);
          return myContext.CreateEnumRoleResult(targetTypeResult.ReifiedType, value);
        }
      }

      // Explicit casts pass false, so conversions between enums and numbers are allowed here.
      var convertResult = TryConvert(arg, targetTypeResult.ReifiedType, false);
      if (convertResult != null)
      {
        return convertResult;
      }

      throw new SyntheticEvaluatorExceptionThrownException(
        "InvalidCastException", new InvalidCastException().Message);
    }

    /// <summary>
    /// Returns the boxed primitive for primitives and the numeric value as a long for enums;
    /// anything else is treated as an invalid cast.
    /// </summary>
    private object GetPrimitiveValue(RoleResult roleResult)
    {
      if (roleResult.IsPrimitive)
      {
        return roleResult.Reference.AsPrimitive(myContext.Context.Options).GetPrimitive();
      }

      if (roleResult.IsEnum)
      {
        return ((IMutableToObjectValueRole<TValue>) roleResult.Role).ToObject().GetEnumValueAsLong(myContext.Context.Options);
      }

      throw new SyntheticEvaluatorExceptionThrownException(
        "InvalidCastException", new InvalidCastException().Message);
    }

    /// <summary>
    /// Only the chosen branch is visited, so calls in the other branch do not run in the debuggee.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitConditionalExpression([NotNull] ConditionalExpressionSyntax conditionalExpression)
    {
      var condition = conditionalExpression.Condition.AcceptVisitorIfNeeded(this);
      var conditionValue = condition.AsRole;
      if (conditionValue == null)
      {
        throw NotSupported();
      }

      // The condition value is read as a bool primitive.
      var result = conditionValue.Reference.AsPrimitive(myContext.Context.Options).GetPrimitive<bool>();
      if (!result)
      {
        return conditionalExpression.WhenFalse.AcceptVisitorIfNeeded(this);
      }

      return conditionalExpression.WhenTrue.AcceptVisitorIfNeeded(this);
    }

    /// <summary>
    /// For a?.X, a null target is returned as the result itself, so the whole expression is that
    /// null. A member binding such as ?.Name is looked up as a child of the target. Any other
    /// WhenNotNull form is visited on its own.
    /// </summary>
    public override TreeVisitorResult VisitConditionalAccessExpression(ConditionalAccessExpressionSyntax conditionalExpression)
    {
      var condition = conditionalExpression.Expression.AcceptVisitorIfNeeded(this);
      var conditionValue = condition.AsRole;
      if (conditionValue == null)
      {
        throw NotSupported();
      }

      if (conditionValue.IsNull)
      {
        return conditionValue;
      }

      if (conditionalExpression.WhenNotNull is MemberBindingExpressionSyntax memberAccess)
      {
        var memberName = memberAccess.Name;
        var child = conditionValue.GetChild(memberName.ToString());
        if (child == null)
        {
          throw ParseError("Unknown member: {0}", memberName.ToString());
        }
        return child;
      }
      else
      {
        return conditionalExpression.WhenNotNull.AcceptVisitorIfNeeded(this);
      }
    }

    /// <summary>
    /// Tries the sources in a fixed order and the first hit wins: the special exception-object
    /// name, locals, arguments, instance members of this, static fields and properties of the
    /// containing type and its bases, a type with that exact name, then the name under each
    /// imported namespace. A local therefore hides a field with the same name.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitIdentifierName([NotNull] IdentifierNameSyntax node)
    {
      var name = node.Identifier.Text;
      // This reserved name yields the thread's active exception instead of a variable.
      if (name == "__EXCEPTION_OBJECT__")
      {
        return myContext.CreateRoleResult(myContext.Context.StackFrame.CallStack.Thread.ActiveException.GetPrimaryRole(myContext.Context.Options));
      }
      
      // SingleOrDefault throws InvalidOperationException if more than one local has this name.
      var var = myContext.Context.StackFrame.GetLocalVariables2(myContext.Context.Options).SingleOrDefault(x => x.SimpleName == name);
      if (var != null)
      {
        return myContext.CreateRoleResult(var);
      }

      var param = myContext.Context.StackFrame.GetArguments2(myContext.Context.Options).SingleOrDefault(x => x.SimpleName == name);
      if (param != null)
      {
        return myContext.CreateRoleResult(param);
      }

      // Null in static frames, which skips the instance lookup.
      var objRef = myContext.GetThis();
      if (objRef != null)
      {
        var child = myContext.CreateRoleResult(objRef).GetChild(name);
        if (child != null)
        {
          return child;
        }
      }

      var containingType = myContext.Context.StackFrame.GetContainingReifiedType();
      // Walks from the containing type up through its bases, checking a static field before a
      // static property at each level, so a derived member hides a base member with the same name.
      for (var type = containingType; type != null; type = type.Base)
      {
        var sf = type.GetStaticFields(myContext.Context.StackFrame, lite => lite.Name == name)
          .SingleOrDefault();
        if (sf != null)
        {
          return myContext.CreateRoleResult(sf);
        }

        sf = type.GetStaticProperties(myContext.Context.StackFrame, lite => lite.Name == name).SingleOrDefault();
        if (sf != null)
        {
          return myContext.CreateRoleResult(sf);
        }
      }

      // A bare type name such as a fully qualified one without dots resolves here as a type, which
      // later member access can use for statics.
      var tp = myContext.Adapter.GetType(myContext.Context, name);
      if (tp != null)
      {
        return myContext.CreateTypeResult(tp);
      }

      foreach (var import in myNamespacesProvider.GetImports(myContext.Context.StackFrame, myContext.Context.Options))
      {
        // For example, the name "List" with the import "System.Collections.Generic" is tried as
        // "System.Collections.Generic.List".
        tp = myContext.Adapter.GetType(myContext.Context, import + "." + name);
        if (tp != null)
        {
          return myContext.CreateTypeResult(tp);
        }
      }

      throw ParseError("The name '{0}' does not exist in the current context", name);
    }

    /// <summary>
    /// A generic name standing alone can only be a type here; there is no lookup of generic methods
    /// or variables.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitGenericName([NotNull] GenericNameSyntax node)
    {
      var type = node.Resolve(myContext.Adapter, myContext.Context);
      if (type != null)
      {
        return myContext.CreateTypeResult(type);
      }

      throw ParseError(string.Format("Could not resolve generic name: {0}", node));
    }

    /// <summary>
    /// Splits a called name into its identifier and its explicit type arguments: M&lt;int&gt; gives
    /// "M" with [int], and a plain name or an empty argument list gives an empty array. Each type
    /// argument is visited and its Type read, so it must resolve to a type or value result.
    /// </summary>
    [NotNull]
    private string ResolveMethodName([NotNull] SimpleNameSyntax simpleNameSyntax, out TType[] typeArgs)
    {
      if (simpleNameSyntax is GenericNameSyntax genericType)
      {
        var types = genericType.TypeArgumentList.Arguments;
        if (types.Count > 0)
        {
          var typeArgsRaw = new List<TType>();
          foreach (var argument in types)
          {
            var type = argument.AcceptVisitorIfNeeded(this);
            typeArgsRaw.Add(type.AsTypeOwner.Type);
          }

          typeArgs = typeArgsRaw.ToArray();
        }
        else
        {
          typeArgs = new TType[0];
        }
      }
      else
      {
        typeArgs = new TType[0];
      }

      return simpleNameSyntax.Identifier.Text;
    }

    /// <summary>
    /// Only the first compiler error is reported.
    /// </summary>
    private void ValidateLambdaCompilationResult([NotNull] CompilationResult<TValue> result)
    {
      if (result.HasErrors)
      {
        throw new EvaluatorException("{0}", result.Errors.First());
      }
    }

    /// <summary>
    /// Each compiled lambda value is stored under its syntax node, so visiting that node later
    /// finds the value instead of reaching DefaultVisit.
    /// </summary>
    private void AddRangeToCache([NotNull] Dictionary<LambdaExpressionSyntax, TValue> calculatedLambdas)
    {
      foreach (var calculatedLambda in calculatedLambdas)
      {
        AddOrUpdateValueToCache(calculatedLambda.Key, myContext.CreateRoleResult(calculatedLambda.Value));
      }
    }

    private void ProcessLambdaCompilationResult(CompilationResult<TValue> result)
    {
      // Validation comes first so nothing is cached from a compilation with errors.
      ValidateLambdaCompilationResult(result);
      AddRangeToCache(result.CalculatedLambdas);
    }

    /// <summary>
    /// Evaluates every argument left to right, before the target, and uses their runtime types for
    /// overload matching. Then it picks the call form. On a type, it looks for a static method. On
    /// a value, it tries an instance method, then an extension method. For a bare name, it uses
    /// static methods when there is no this; otherwise it tries instance methods on the containing
    /// type, then on this value's runtime type, and finally static methods on the containing type.
    /// </summary>
    private InvocationInfo<TValue> GetInvocationInfo(InvocationExpressionSyntax invocationExpression)
    {
      var args = new TValue[invocationExpression.ArgumentList.Arguments.Count];
      var types = new TType[invocationExpression.ArgumentList.Arguments.Count];
      int i = 0;
      foreach (var argument in invocationExpression.ArgumentList.Arguments)
      {
        var arg = argument.Expression.AcceptVisitorIfNeeded(this).AsRole;
        args[i] = arg.Value;
        types[i] = arg.Type;
        i++;
      }

      if (invocationExpression.Expression is MemberAccessExpressionSyntax memberAccessExpression)
      {
        var target = memberAccessExpression.Expression.AcceptVisitorIfNeeded(this);
        var methodName = ResolveMethodName(memberAccessExpression.Name, out var typeArgs);
        var type = target.AsType;
        if (type != null)
        {
          return myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, methodName, type.Type, typeArgs, types,
              System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
            .ThrowIfFailed().ToStaticCallInfo(args);
        }

        var role = target.AsRole;
        if (role != null)
        {
          var ownerResolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, methodName, role.Type,
              typeArgs, types,
              System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
          // The null check follows a successful lookup, so a null receiver gives a
          // NullReferenceException as the debuggee would, not a resolution error.
          if (ResolutionResultEx.IsSuccess(ownerResolutionResult))
          {
            if (role.IsNull)
              throw SyntheticEvaluatorExceptionThrownException.FromException(new NullReferenceException());
            return ownerResolutionResult.ToInstanceCallInfo(role.Value, args);
          }

          // Extension calls carry no null check; the receiver is passed as the first argument
          // whatever its value.
          var extResult = ResolutionResultEx.ThrowIfFailed(myContext.Adapter.MethodResolver.ResolveExtensionMethod(
            myContext.Context, methodName, role.Type, typeArgs,
            types));
          return extResult.ToExtensionCallInfo(role.Value, args);
        }

        NotSupported();
      }

      if (invocationExpression.Expression is SimpleNameSyntax invocationTargetExpression)
      {
        var methodName = ResolveMethodName(invocationTargetExpression, out var typeArgs);
        var ownType = myContext.Adapter.GetType(myContext.Context.StackFrame.GetContainingReifiedType());
        var thisRef = myContext.GetThis();
        if (thisRef == null)
        {
          return ResolutionResultEx.ThrowIfFailed(myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context,
            methodName, ownType,
            typeArgs, types, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)).ToStaticCallInfo(args);
        }

        var thisResolveResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, methodName, ownType,
          typeArgs, types,
          System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // The value of this is read once and reused for both instance attempts.
        var thisValueObject = thisRef.GetValue(myContext.Context.Options);
        if (ResolutionResultEx.IsSuccess(thisResolveResult))
        {
          if (thisRef.IsNull(myContext.Context.Options))
            throw SyntheticEvaluatorExceptionThrownException.FromException(new NullReferenceException());

          return thisResolveResult.ToInstanceCallInfo(thisValueObject, args);
        }

        // The runtime type of this can be a derived type declaring methods the frame's containing
        // type lacks, e.g. when the frame is a base-class method.
        var thisValueType = myContext.Adapter.GetValueType(myContext.Context, thisValueObject);
        thisResolveResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, methodName, thisValueType,
          typeArgs, types,
          System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        if (ResolutionResultEx.IsSuccess(thisResolveResult))
        {
          if (thisRef.IsNull(myContext.Context.Options))
            throw SyntheticEvaluatorExceptionThrownException.FromException(new NullReferenceException());

          return thisResolveResult.ToInstanceCallInfo(thisValueObject, args);
        }

        // The last fallback throws the resolution failure if no static method matches either.
        return ResolutionResultEx.ThrowIfFailed(myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context,
          methodName, ownType,
          typeArgs, types,
          System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
          .ToStaticCallInfo(args);
      }

      throw NotSupported();
    }

    /// <summary>
    /// Fails early if method evaluation is not allowed. Lambda arguments are compiled and cached
    /// before the arguments are visited. If the compiler reports that System.Linq is missing, Linq
    /// is loaded into the debuggee and compilation is retried exactly once; a second failure is
    /// thrown by the validation step. A call with no result value becomes a void result.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitInvocationExpression(
      [NotNull] InvocationExpressionSyntax invocationExpression)
    {
      myContext.Context.AssertMethodEvaluationAllowed();
      if (invocationExpression.ArgumentList.Arguments.Select(syntax => syntax.Expression).ContainsLambda())
      {
        var result = InvocationExpressionLambdaCompiler<TContext, TType, TValue>
          .Compile(myContext.Adapter, myContext.Context, this, invocationExpression);

        if (result.HasErrors && result.Errors.Contains(
            "The type or namespace name 'Linq' does not exist in the namespace 'System' (are you missing an assembly reference?)"))
        {
          myContext.Adapter.Session.DebuggingHelper.LoadLinq(myContext.Context.StackFrame);
          result = InvocationExpressionLambdaCompiler<TContext, TType, TValue>
            .Compile(myContext.Adapter, myContext.Context, this, invocationExpression);
        }
        ProcessLambdaCompilationResult(result);
      }

      var invocationInfo = GetInvocationInfo(invocationExpression);
      var invocationResult = myContext.Adapter.Invocator.RuntimeInvoke(myContext.Context, invocationInfo);
      if (invocationResult.Result != null)
      {
        return myContext.CreateRoleResult(invocationResult.Result);
      }

      return myContext.CreateRoleResult(myContext.Adapter.CreateVoidRole(myContext.Context));
    }

    /// <summary>
    /// Null is never an instance, so a null left side gives false; otherwise the same full-name
    /// walk as IsInstanceOf decides.
    /// </summary>
    public TreeVisitorResult VisitIsExpression([NotNull] BinaryExpressionSyntax isExpression)
    {
      var type = isExpression.Right.AcceptVisitorIfNeeded(this).AsType ??
                 throw ParseError("Invalid type in 'is' expression.");
      var value = isExpression.Left.AcceptVisitorIfNeeded(this).AsRole;
      return myContext.CreateBoolRoleResult(!value.IsNull && value.IsInstanceOf(type));
    }

    /// <summary>
    /// The type is resolved first, then each argument is visited in order. A result that is not a
    /// value passes null as that argument. The adapter then creates the object in the debuggee with
    /// these arguments.
    /// </summary>
    public override TreeVisitorResult VisitObjectCreationExpression(
      [NotNull] ObjectCreationExpressionSyntax objectCreateExpression)
    {
      var ownerType = objectCreateExpression.Type.AcceptVisitorIfNeeded(this).AsType;
      var args = new List<TValue>();
      foreach (var argument in objectCreateExpression.ArgumentList.Arguments)
      {
        // Accept on an ArgumentSyntax goes to VisitArgument, which visits the inner expression.
        var arg = argument.Accept(this).AsRole;
        args.Add(arg?.Value);
      }

      return myContext.CreateRoleResult(myContext.Adapter.CreateValue(myContext.Context, ownerType.Type, args.ToArray()));
    }

    public override TreeVisitorResult VisitParenthesizedExpression(ParenthesizedExpressionSyntax node)
    {
      return node.Expression.AcceptVisitorIfNeeded(this);
    }

    /// <summary>
    /// Unlike the static-frame paths in VisitIdentifierName, a missing this here is an error.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitThisExpression([NotNull] ThisExpressionSyntax node)
    {
      var value = myContext.GetThis();
      if (value == null)
      {
        throw ParseError("'this' reference not available in the current evaluation context.");
      }

      return myContext.CreateRoleResult(value);
    }

    /// <summary>
    /// The name is computed only for the error message. A resolved type becomes the adapter's
    /// runtime type object, so the result is a value, not a type result.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitTypeOfExpression([NotNull] TypeOfExpressionSyntax typeOfExpression)
    {
      var typeName = ResolveTypeName(typeOfExpression.Type);
      var type = typeOfExpression.Type.Resolve(myContext.Adapter, myContext.Context);
      if (type == null)
      {
        throw ParseError("Could not load type: {0}", typeName);
      }

      var typeObject = myContext.Adapter.CreateTypeObject(myContext.Context, type);
      if (typeObject == null)
      {
        throw NotSupported();
      }

      return myContext.CreateRoleResult(typeObject);
    }

    /// <summary>
    /// A resolved type is force-loaded before being returned. An unresolved name is kept as a
    /// namespace result, so further member access can extend it.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitSimpleBaseType([NotNull] SimpleBaseTypeSyntax typeReferenceExpression)
    {
      var type = typeReferenceExpression.Type.Resolve(myContext.Adapter, myContext.Context);
      if (type != null)
      {
        myContext.Adapter.ForceLoadType(myContext.Context, type);
        return myContext.CreateTypeResult(type);
      }

      var ident = ResolveTypeName(typeReferenceExpression.Type);
      return myContext.CreateNamespaceResult(ident);
    }

    /// <summary>
    /// Prefix and postfix forms share one helper; only the syntax kind tells them apart.
    /// </summary>
    public override TreeVisitorResult VisitPrefixUnaryExpression(PrefixUnaryExpressionSyntax node)
    {
      return VisitUnaryOperatorExpression(node.Operand, node.Kind());
    }

    public override TreeVisitorResult VisitPostfixUnaryExpression(PostfixUnaryExpressionSyntax node)
    {
      return VisitUnaryOperatorExpression(node.Operand, node.Kind());
    }

    /// <summary>
    /// The operand must be a primitive value. The operation runs in the evaluator on the boxed
    /// value, and for ++ and -- the new value is written back through the operand's reference, so
    /// i++ changes the variable in the debuggee. With i = 5, i++ writes 6 and returns 5.
    /// </summary>
    private TreeVisitorResult VisitUnaryOperatorExpression(
      [NotNull] ExpressionSyntax operand, SyntaxKind syntaxKind)
    {
      var expRole = operand.AcceptVisitorIfNeeded(this).AsRole;
      if (!expRole.IsPrimitive)
      {
        throw ParseError("Cannot apply unary operator to non-primitive value");
      }

      var expPrimitive = expRole.Reference.AsPrimitive(myContext.Context.Options).GetPrimitive();
      dynamic changedValue;
      dynamic unaryOp = EvaluateUnaryOperation(syntaxKind, expPrimitive, out changedValue);

      // Set the value into the variable if necessary
      if (changedValue != null)
      {
        SetValue(expRole, myContext.Adapter.CreateValue(myContext.Context, changedValue));
      }

      return myContext.CreatePrimitiveRoleResult(unaryOp);
    }

    /// <summary>
    /// Any failure while writing, from whatever the reference's setter throws, is reported as an
    /// evaluator error carrying the original message.
    /// </summary>
    private void SetValue([NotNull] RoleResult role, [CanBeNull] TValue newVal)
    {
      try
      {
        role.Reference.SetValue(newVal, myContext.Context.Options);
      }
      catch (Exception e)
      {
        throw new EvaluatorException("Value modification failed: {0}", e.Message);
      }
    }

    /// <summary>
    /// Arrays take one int index per argument, so m[1, 2] on a two-dimensional array reads element
    /// [1,2]. Strings take exactly one index and give the char. Objects use their indexer
    /// properties: a lone indexer is used directly, and with several the getters are resolved
    /// against the arguments' runtime types and the first match wins. Other targets are not
    /// supported.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitElementAccessExpression(
      [NotNull] ElementAccessExpressionSyntax elementAccessExpression)
    {
      
      var i = 0;
      var target = elementAccessExpression.Expression.AcceptVisitorIfNeeded(this).AsRole;
      if (target == null)
      {
        throw NotSupported();
      }

      var args = elementAccessExpression.ArgumentList.Arguments;
      if (target.Role is IArrayValueRole<TValue> arrayValueRole)
      {
        var indices = new int[args.Count];
        foreach (var arg in args)
        {
          var idx = arg.Accept(this).AsRole.Reference.AsPrimitive(myContext.Context.Options);
          // Every index is read as an int primitive.
          indices[i++] = idx.GetPrimitive<int>();
        }

        return myContext.CreateRoleResult(arrayValueRole.GetElementReference(indices));
      }

      if (target.Role is IStringValueRole<TValue> stringValueRole)
      {
        // Single throws if the string is indexed with zero or more than one argument.
        var arg = args.Single();
        var idx = arg.Accept(this).AsRole.Reference.AsPrimitive(myContext.Context.Options);
        // The string's text is read into the evaluator and indexed there, so an index out of range
        // throws IndexOutOfRangeException in the evaluator.
        return myContext.CreatePrimitiveRoleResult(stringValueRole.GetString()[idx.GetPrimitive<int>()]);
      }

      if (target.Role is IMutableToObjectValueRole<TValue> objectValueRole)
      {
        var o = objectValueRole.ToObject();
        var propertyReferences = o.GetInstancePropertyReferences(x => x.IsIndexer()).ToArray();
        if (propertyReferences.IsNullOrEmpty())
        {
          throw NotSupported();
        }

        // Argument values are evaluated once and shared by the overload matching and the resulting
        // reference.
        var argValues = args.Select(x => x.Accept(this).AsRole.Reference.GetValue(myContext.Context.Options))
          .ToArray();

        if (propertyReferences.IsSingle())
        {
          // With a single indexer, no overload matching is done before building the reference.
          var reference = new IndexerValueReference<TValue>(o.ValueReference, propertyReferences.Single().Property, myContext.Facade.RoleFactory, argValues);
          return myContext.CreateRoleResult(reference);
        }

        var types = argValues.Select(x => myContext.Adapter.GetValueType(myContext.Context, x)).ToArray();

        foreach (var t in propertyReferences)
        {
          var getter = t.Property.Getter;
          if (getter != null)
          {
            // Generic getter arguments are looked up by their full names.
            var genTypeArgs = getter.IsGenericMethod
              ? getter.GenericArguments.Select(x => myContext.Adapter.GetType(myContext.Context, x.FullName)).ToArray()
              : EmptyArray<TType>.Instance;

            var resolutionResult = myContext.Adapter.MethodResolver.ResolveOwnMethod(myContext.Context, getter.Name,
              target.Type, genTypeArgs, types,
              System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (resolutionResult.IsSuccess())
            {
              var reference = new IndexerValueReference<TValue>(o.ValueReference, t.Property,
                myContext.Facade.RoleFactory, argValues);

              return myContext.CreateRoleResult(reference);
            }
          }
        }
      }

      throw NotSupported();
    }

    /// <summary>
    /// Roslyn gives each literal token a typed value, so 1L becomes a long and 'a' a char. Strings
    /// become string values, and the null literal, whose value is null, becomes an untyped null
    /// reference.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitLiteralExpression([NotNull] LiteralExpressionSyntax node)
    {
      
      var value = node.Token.Value;
      if (value != null)
      {
        if (value is string str)
        {
          return myContext.CreateStringRoleResult(str);
        }
        else
        { 
          return myContext.CreatePrimitiveRoleResult(value);
        }
      }
      else
      {
        var val = myContext.Facade.ValueFactory.CreateNullReference(myContext.Context.StackFrame, myContext.Context.Options);
        return myContext.CreateRoleResult(val);
      }
    }

    /// <summary>
    /// Method evaluation must be allowed, and the left side is visited first so its reference can
    /// be written. Plain "=" converts the right value to the left's type with implicit rules only.
    /// Compound forms map to the matching binary operator, evaluated with the current left value,
    /// and store the result. With x = 3, x += 2 computes 3 + 2 and writes 5. The left result is
    /// returned, so reading it afterwards gives the stored value.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitAssignmentExpression(
      [NotNull] AssignmentExpressionSyntax assignmentExpression)
    {
      myContext.Context.AssertMethodEvaluationAllowed();
      var leftRoleResult = assignmentExpression.Left.AcceptVisitorIfNeeded(this);
      
      var assignmentOp = assignmentExpression.OperatorToken.Kind();
      var result = leftRoleResult.AsRole;
      if (assignmentOp == SyntaxKind.EqualsToken)
      {
        var roleResult = assignmentExpression.Right.AcceptVisitorIfNeeded(this);
        // Despite the local's name, this is the left side's type, used as the conversion target.
        var rightReifiedType = result?.ReifiedType;
        if (rightReifiedType == null)
        {
          throw ParseError("Could not determine type of assignment left side");
        }

        var srcType = rightReifiedType;
        // A null result means no conversion was made, so the right value is stored as it is.
        var converted = TryConvert(roleResult, srcType, true);
        if (converted != null)
        {
          SetValue(result, converted.AsRole.Value);
        }
        else
        {
          SetValue(result, roleResult.AsRole.Value);
        }
      }
      else
      {
        switch (assignmentExpression.Kind())
        {
          case SyntaxKind.AddAssignmentExpression:
            assignmentOp = SyntaxKind.AddExpression;
            break;
          case SyntaxKind.SubtractAssignmentExpression:
            assignmentOp = SyntaxKind.SubtractExpression;
            break;
          case SyntaxKind.MultiplyAssignmentExpression:
            assignmentOp = SyntaxKind.MultiplyExpression;
            break;
          case SyntaxKind.DivideAssignmentExpression:
            assignmentOp = SyntaxKind.DivideExpression;
            break;
          case SyntaxKind.ModuloAssignmentExpression:
            assignmentOp = SyntaxKind.ModuloExpression;
            break;
          case SyntaxKind.LeftShiftAssignmentExpression:
            assignmentOp = SyntaxKind.LeftShiftExpression;
            break;
          case SyntaxKind.RightShiftAssignmentExpression:
            assignmentOp = SyntaxKind.RightShiftExpression;
            break;
          case SyntaxKind.ExclusiveOrAssignmentExpression:
            assignmentOp = SyntaxKind.ExclusiveOrExpression;
            break;
          default:
            throw ParseError("Invalid operator in assignment.");
        }

        // The already evaluated left result is reused, so the left side is not visited a second
        // time.
        var newValue = EvaluateBinaryOperatorExpression(assignmentOp, leftRoleResult, assignmentExpression.Right);
        SetValue(result, newValue.AsRole.Value);
      }

      return leftRoleResult;
    }

    /// <summary>
    /// Arguments are transparent: the result is that of the inner expression.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitArgument([NotNull] ArgumentSyntax node)
    {
      return node.Expression.AcceptVisitorIfNeeded(this);
    }

    /// <summary>
    /// A right-hand name with type arguments makes the whole access a type, e.g.
    /// System.Collections.Generic.List&lt;int&gt;. Otherwise the target is evaluated, and a null
    /// value target throws NullReferenceException. The member is then found by the target result's
    /// GetChild: instance fields and properties for values, statics and nested types for types,
    /// deeper names for namespaces.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult VisitMemberAccessExpression(
      [NotNull] MemberAccessExpressionSyntax memberReferenceExpression)
    {
      var name = memberReferenceExpression.Name;
      if (name is GenericNameSyntax g && g.TypeArgumentList.Arguments.Count >0)
      {
        return ResolveTypeValueReference(memberReferenceExpression);
      }

      var targetRole = memberReferenceExpression.Expression.AcceptVisitorIfNeeded(this);
      var targetRoleResult = targetRole.AsRole;
      if (targetRoleResult != null && targetRoleResult.IsNull)
      {
        throw SyntheticEvaluatorExceptionThrownException.FromException(new NullReferenceException());
      }

      var result = targetRole.GetChild(name.ToString());
      if (result == null)
      {
        throw ParseError("Unknown member: " + name.ToString());
      }

      return result;
    }

    /// <summary>
    /// Resolves the access as a type and force-loads it before returning the type result.
    /// </summary>
    [NotNull]
    private TreeVisitorResult ResolveTypeValueReference(MemberAccessExpressionSyntax mre)
    {
      var type = ResolveType(mre);
      if (type != null)
      {
        myContext.Adapter.ForceLoadType(myContext.Context, type);
        return myContext.CreateTypeResult(type);
      }

      throw ParseError("Could not resolve type: {0}", mre);
    }

    /// <summary>
    /// Only the name after "::" is resolved; the alias itself is not looked up, so global::System
    /// is treated as "System".
    /// </summary>
    public override TreeVisitorResult VisitAliasQualifiedName(AliasQualifiedNameSyntax node)
    {
      var resolvedType = node.Name.Resolve(myContext.Adapter, myContext.Context);
      if (resolvedType != null)
      {
          return myContext.CreateTypeResult(resolvedType);
      }

      return myContext.CreateNamespaceResult(node.Name.ToString());
    }

    /// <summary>
    /// A simple left name becomes a type when it resolves, otherwise a namespace. A generic right
    /// name is joined with "." after a namespace or "+" after a type and looked up with its type
    /// arguments. When that lookup fails, or the right name is not generic, the plain right text is
    /// resolved through the left result's GetChild.
    /// </summary>
    public override TreeVisitorResult VisitQualifiedName(QualifiedNameSyntax node)
    {
      TreeVisitorResult leftResult;
      if (node.Left is IdentifierNameSyntax left)
      {
        var resolvedType = left.Resolve(myContext.Adapter, myContext.Context);
        if (resolvedType != null)
        {
          leftResult = myContext.CreateTypeResult(resolvedType);
        }
        else
        {
          leftResult = myContext.CreateNamespaceResult(node.Left.ToString());
        }
      }
      else
      {
        leftResult = node.Left.AcceptVisitorIfNeeded(this);
      }

      var right = node.Right.ToString();
      if (node.Right is GenericNameSyntax)
      {
        IReadOnlyList<TType> typeArgs;
        var name = node.Right.Resolve(myContext.Adapter, myContext.Context, out typeArgs);
        var fullName = "";
        if (leftResult.AsNamespace != null)
        {
          fullName = leftResult.AsNamespace.Name + "." + name;
        }
        else if (leftResult.AsType != null)
        {
          fullName = leftResult.AsType.FullName + "+" + name;
        }

        var type = myContext.Adapter.GetType(myContext.Context, fullName, typeArgs.ToArray());
        if(type != null)
          return myContext.CreateTypeResult(type);
      }
      var result = leftResult.GetChild(right);
      if (result == null)
      {
        throw ParseError("Unknown member: {0}", right);
      }
      
      return result;
    }

    /// <summary>
    /// Keywords such as int or string resolve to their CLR types.
    /// </summary>
    public override TreeVisitorResult VisitPredefinedType(PredefinedTypeSyntax node)
    {
      var predefinedType = node.Resolve(myContext.Adapter, myContext.Context);
      if (predefinedType != null)
      {
        return myContext.CreateTypeResult(predefinedType);
      }

      throw ParseError("Could not resolve predefined type: " + node.ToString());
    }

    /// <summary>
    /// Yields the same value as this, so later member lookup through it is not limited to the base
    /// class's members.
    /// </summary>
    public override TreeVisitorResult VisitBaseExpression(BaseExpressionSyntax node)
    {
      var value = myContext.GetThis();
      if (value != null)
      {
        return myContext.CreateRoleResult(value);
      }

      throw ParseError("'base' reference not available in static methods.");
    }

    /// <summary>
    /// Every syntax kind without its own visit method ends here, with the node's class name in the
    /// message.
    /// </summary>
    [NotNull]
    public override TreeVisitorResult DefaultVisit([NotNull] SyntaxNode node)
    {
      throw new NotSupportedException(node.GetType().ToString());
    }

    

    /// <summary>
    /// Abstract result of visiting a node. Each As... property returns null unless the result is
    /// that kind. GetChild resolves one name relative to this result and returns null when nothing
    /// matches, except where a subclass throws.
    /// </summary>
    internal abstract class TreeVisitorResult
    {
      public TreeVisitorResult([NotNull] ContextHelper context)
      {
        Context = context;
      }

      [NotNull]
      protected ContextHelper Context { get; }

      [CanBeNull]
      public RoleResult AsRole => this as RoleResult;

      [CanBeNull]
      public TypeResult AsType => this as TypeResult;

      [CanBeNull]
      public TypeOwnerResult AsTypeOwner => this as TypeOwnerResult;

      [CanBeNull]
      public NamespaceResult AsNamespace => this as NamespaceResult;

      [CanBeNull]
      public abstract TreeVisitorResult GetChild([NotNull] string name);
    }

    /// <summary>
    /// Holds what type-carrying results share; every flag is read from the reified type's metadata.
    /// </summary>
    internal abstract class TypeOwnerResult : TreeVisitorResult
    {
      public TypeOwnerResult(ContextHelper context) : base(context)
      {
      }

      [NotNull]
      public abstract TType Type { get; }

      [NotNull]
      public abstract IReifiedType<TValue> ReifiedType { get; }

      [UsedImplicitly]
      public bool IsNullable => ReifiedType.MetadataType.IsNullable();

      public bool IsString => ReifiedType.MetadataType.IsString();

      public bool IsEnum => ReifiedType.MetadataType.IsEnum;

      public string FullName => ReifiedType.MetadataType.FullName;

      [UsedImplicitly]
      public string Name => ReifiedType.MetadataType.Name;
    }

    /// <summary>
    /// A result that is a value, held as a debuggee role.
    /// </summary>
    internal class RoleResult : TypeOwnerResult
    {
      public RoleResult([NotNull] IValueRole<TValue> role, [NotNull] ContextHelper context) : base(context)
      {
        Role = role;
      }

      [NotNull]
      public IValueRole<TValue> Role { get; }

      [NotNull]
      public IValueReference<TValue> Reference => Role.ValueReference;

      /// <summary>
      /// The value is read from the reference on every access, so after SetValue it reflects the
      /// stored value.
      /// </summary>
      [CanBeNull]
      public TValue Value => Role.ValueReference.GetValue(Context.Options);

      [NotNull]
      public override TType Type
      {
        get
        {
          // A reference declared as an enum is looked up by its declared enum name instead of
          // through the reified type.
          if (Reference.DeclaredType is IMetadataTypeLite r && r.IsEnum)
          {
            return Context.GetType(r.FullName);
          }

          return Context.Adapter.GetType(ReifiedType);
        }
      }

      [CanBeNull]
      public override IReifiedType<TValue> ReifiedType => Role.ReifiedType as IReifiedType<TValue>;

      public bool IsNull => Reference.IsNull(Context.Options);

      public bool IsNotNull => !IsNull;

      /// <summary>
      /// The cast assumes an object role; callers use it only after checking IsEnum.
      /// </summary>
      [UsedImplicitly]
      public long EnumValue => ((IObjectValueRole<TValue>) Role).GetEnumValueAsLong(Context.Options);

      /// <summary>
      /// Strings give their text, primitives their ToString in the evaluator, e.g. 5 gives "5" and
      /// true gives "True", and any other value gives its type's full name.
      /// </summary>
      [CanBeNull]
      public string AsString => Role is IStringValueRole s
        ? s.GetString()
        : Role is IPrimitiveValueRole p
          ? p.GetPrimitive().ToString()
          : FullName;

      public bool IsPrimitive => Role is IPrimitiveValueRole;

      /// <summary>
      /// Compares full names, first of the value's own type and then of each base type and
      /// interface from the metadata walk; no conversion is considered.
      /// </summary>
      public bool IsInstanceOf([NotNull] TypeResult typeResult)
      {
        if (ReifiedType.MetadataType.FullName == typeResult.ReifiedType.MetadataType.FullName)
        {
          return true;
        }

        foreach (var baseType in ReifiedType.MetadataType.GetBaseTypesAndInterfacesRecursively())
        {
          if (baseType.FullName == typeResult.ReifiedType.MetadataType.FullName)
          {
            return true;
          }
        }

        return false;
      }

      /// <summary>
      /// Throws NullReferenceException for a null value. For object values, an instance field is
      /// tried before a property with the same name. Other roles, such as primitives and arrays,
      /// have no children and give null.
      /// </summary>
      [CanBeNull]
      public override TreeVisitorResult GetChild([NotNull] string name)
      {
        if (IsNull)
        {
          throw new SyntheticEvaluatorExceptionThrownException("NullReferenceException", new NullReferenceException().Message);
        }

        if (Role is IMutableToObjectValueRole<TValue> p)
        {
          var o = p.ToObject();
          var refr = o.GetInstanceFieldReference(name, true);
          if (refr != null)
          {
            return Context.CreateRoleResult(refr);
          }

          var prop = o.GetInstancePropertyReference(name, true);
          if (prop != null)
          {
            return Context.CreateRoleResult(prop);
          }
        }

        return null;
      }
    }

    /// <summary>
    /// A result that stands for a type rather than a value; the reified type is looked up once when
    /// the result is created.
    /// </summary>
    internal class TypeResult : TypeOwnerResult
    {
      public TypeResult(TType type, [NotNull] ContextHelper context) : base(context)
      {
        ReifiedType = Context.Adapter.GetReifiedType(type);
        Type = type;
      }

      [NotNull]
      public override IReifiedType<TValue> ReifiedType { get; }

      [NotNull]
      public override TType Type { get; }

      /// <summary>
      /// Looks for a static field, then a static property, then a nested type. On an enum a
      /// matching static field is turned into an enum value by name through the debuggee instead of
      /// being read as a field.
      /// </summary>
      [CanBeNull]
      public override TreeVisitorResult GetChild(string name)
      {
        var sf = ReifiedType.GetStaticFields(Context.StackFrame, lite => lite.Name == name).SingleOrDefault();
        if (sf != null)
        {
          if (IsEnum)
          {
            return Context.CreateEnumRoleResult(ReifiedType, name);
          }

          return Context.CreateRoleResult(sf);
        }

        var sfp = ReifiedType.GetStaticProperties(Context.StackFrame, lite => lite.Name == name).SingleOrDefault();
        if (sfp != null)
        {
          return Context.CreateRoleResult(sfp);
        }

        // Nested types are looked up with '+' after this type's FullName.
        var tp = Context.GetType(FullName + "+" + name);
        if (tp == null)
        {
          return null;
        }

        return Context.CreateTypeResult(tp);
      }
    }

    /// <summary>
    /// A dotted name prefix that did not resolve to a type.
    /// </summary>
    internal class NamespaceResult : TreeVisitorResult
    {
      public NamespaceResult([NotNull] string name, [NotNull] ContextHelper context) : base(context)
      {
        Name = name;
      }

      [NotNull]
      public string Name { get; }

      /// <summary>
      /// Never returns null: a name that is not a type becomes a longer namespace, so "System.Foo"
      /// stays a namespace instead of raising an unknown-member error.
      /// </summary>
      [CanBeNull]
      public override TreeVisitorResult GetChild(string name)
      {
        var fullname = Name + "." + name;
        var type = Context.GetType(fullname);
        if (type != null)
        {
          return Context.CreateTypeResult(type);
        }

        return Context.CreateNamespaceResult(fullname);
      }
    }

    /// <summary>
    /// Bundles the context, adapter and facade that every result needs. Its Create methods build
    /// result objects, creating any new debuggee values through the facade's factories.
    /// </summary>
    internal class ContextHelper
    {
      public ContextHelper(TContext context,
        IObjectValueAdaptor<TContext, TType, TValue> adapter, IValueServicesFacade<TValue> facade)
      {
        Context = context;
        Adapter = adapter;
        Facade = facade;
      }

      public TContext Context { get; }

      public IEvaluationOptions Options => Context.Options;


      public IStackFrame StackFrame => Context.StackFrame;


      public IObjectValueAdaptor<TContext, TType, TValue> Adapter { get; }


      public IValueServicesFacade<TValue> Facade { get; }

      /// <summary>
      /// Returns null in static frames. When this arrives as a managed pointer, as it does in
      /// methods of value types, the pointed-to value's reference is returned instead.
      /// </summary>
      [CanBeNull]
      public IValueReference<TValue> GetThis()
      {
        var thisRef = StackFrame.GetThis(Options);

        if (thisRef == null)
        {
          return null;
        }

        var role = (IValueRole<TValue>) thisRef.GetPrimaryRole(Options);
        if (role is IPointerLikeValueRole<TValue> pointerLikeValueRole && pointerLikeValueRole.IsManagedPointer)
        {
          return pointerLikeValueRole.UnderlyingValueReference;
        }

        return role.ValueReference;
      }

      [NotNull]
      public TypeResult CreateTypeResult(TType type)
      {
        // Each call builds a new result object; results are not shared or cached here.
        return new TypeResult(type, this);
      }

      [NotNull]
      public TypeResult CreateTypeResult(IReifiedType<TValue> type)
      {
        return CreateTypeResult(Adapter.GetType(type));
      }

      [NotNull]
      public NamespaceResult CreateNamespaceResult(string name)
      {
        return new NamespaceResult(name, this);
      }

      /// <summary>
      /// All value overloads end here: a value becomes a simple reference, a reference its primary
      /// role, and the role is wrapped.
      /// </summary>
      [NotNull]
      public RoleResult CreateRoleResult(IValueRole role)
      {
        return new RoleResult((IValueRole<TValue>) role, this);
      }

      [NotNull]
      public RoleResult CreateRoleResult(IValue value)
      {
        return CreateRoleResult(((IValue<TValue>) value).ValueReference);
      }

      [NotNull]
      public RoleResult CreateRoleResult(IValueReference reference)
      {
        return CreateRoleResult(reference.GetPrimaryRole(Context.Options));
      }

      [NotNull]
      public RoleResult CreateRoleResult(TValue value)
      {
        return CreateRoleResult(CreateSimpleValueReference(value));
      }

      [NotNull]
      public RoleResult CreateBoolRoleResult(bool value)
      {
        return CreatePrimitiveRoleResult(value);
      }

      [NotNull]
      public RoleResult CreatePrimitiveRoleResult(object value)
      {
        // The value keeps its boxed CLR type, so passing an int yields an Int32 value.
        return CreateRoleResult(Facade.ValueFactory.CreatePrimitive(StackFrame, Options, value));
      }

      [NotNull]
      public RoleResult CreateEnumRoleResult(IReifiedType<TValue> reifiedType, long value)
      {
        // The enum is built by calling Enum.ToObject in the debuggee frame with the numeric value.
        var enumValue = Facade.KnownTypes.ForFrame(StackFrame).Enum.ToObject(reifiedType, value).Call(StackFrame, Options);
        return CreateRoleResult(enumValue);
      }

      [NotNull]
      public RoleResult CreateEnumRoleResult(IReifiedType<TValue> reifiedType, string name)
      {
        // Same as the numeric overload, but by member name, e.g. a Color enum with the name "Red".
        var enumValue = Facade.KnownTypes.ForFrame(StackFrame).Enum.ToObject(reifiedType, name).Call(StackFrame, Options);
        return CreateRoleResult(enumValue);
      }

      [NotNull]
      public RoleResult CreateStringRoleResult(string value)
      {
        return CreateRoleResult(Facade.ValueFactory.CreateString(StackFrame, Options, value));
      }

      [NotNull]
      public SimpleValueReference<TValue> CreateSimpleValueReference(TValue value)
      {
        return new SimpleValueReference<TValue>(value, StackFrame, Facade.RoleFactory);
      }

      /// <summary>
      /// Calls get_Value on the nullable in the debuggee; callers first check that the value is not
      /// null.
      /// </summary>
      [NotNull]
      public RoleResult GetNullableValue([NotNull] RoleResult roleResult)
      {
        var newValue = Adapter.Invocator.InvokeInstanceMethod(Context, roleResult.Value, "get_Value")
          .Result;
        return CreateRoleResult(newValue);
      }

      /// <summary>
      /// Looks the type up by name and returns whatever the adapter gives.
      /// </summary>
      public TType GetType(string name)
      {
        return Adapter.GetType(Context, name);
      }
    }
  }
}
