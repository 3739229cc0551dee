/*
 * Pairs a type's display name with its full name for showing values. Factory methods ask an object
 * value adaptor for both names. Failures are logged as warnings and replaced by a fallback
 * presentation rather than thrown.
 */
using Mono.Debugging.Evaluation;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Backend
{
  public struct TypePresentation
  {
    public static readonly TypePresentation Null = new TypePresentation("");
    /// <summary>
    /// Void is the only preset whose display name differs from its full name; the others pass one
    /// string for both.
    /// </summary>
    public static readonly TypePresentation Void = new TypePresentation("void", "System.Void");
    public static readonly TypePresentation String = new TypePresentation("System.String");
    public static readonly TypePresentation TypeValue = new TypePresentation("<type>");
    public static readonly TypePresentation Namespace = new TypePresentation("<namespace>");

    public TypePresentation(string displayName, string fullName)
    {
      DisplayName = displayName;
      FullName = fullName;
    }

    public TypePresentation(string typeName)
    {
      DisplayName = typeName;
      FullName = typeName;
    }

    public string DisplayName { get; }
    public string FullName { get; }

    public static TypePresentation FromType<TContext, TType, TValue>(TType type, TContext context, IObjectValueAdaptor<TContext, TType, TValue> adaptor)
      where TType : class
      where TValue : class
      where TContext : EvaluationContext
    {
      try
      {
        // The full name is read from the type first, and the display name is derived from it, so
        // the two stay consistent.
        var originalTypeName = adaptor.GetTypeName(context, type);
        var presentableTypeName = adaptor.GetDisplayTypeName(context, originalTypeName);
        return new TypePresentation(presentableTypeName, originalTypeName);
      }
      catch (System.Exception e)
      {
        Logger.GetLogger<TypePresentation>().Warn(e);
        // On failure the Null preset is returned, so both names are lost.
        return Null;
      }
    }

    public static TypePresentation FromTypeName<TContext, TType, TValue>(string typeName, TContext context, IObjectValueAdaptor<TContext, TType, TValue> adaptor)
      where TType : class
      where TValue : class
      where TContext : EvaluationContext
    {
      try
      {
        // Only the display name is derived here; typeName is kept unchanged as the full name.
        var presentableTypeName = adaptor.GetDisplayTypeName(context, typeName);
        return new TypePresentation(presentableTypeName, typeName);
      }
      catch (System.Exception e)
      {
        Logger.GetLogger<TypePresentation>().Warn(e);
        // If the adaptor fails, the raw name is used for both, so the type stays identifiable.
        return new TypePresentation(typeName, typeName);
      }
    }
  }
}
