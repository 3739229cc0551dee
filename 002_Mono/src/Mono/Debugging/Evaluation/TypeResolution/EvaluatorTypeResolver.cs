/*
 * Maps an identifier written in an expression, including generic syntax, to a CLR type name as
 * seen from the current stopping location. Resolve keys a bounded cache on identifier, resolved
 * symbol file and line. It either delegates to an external resolver or runs DoResolve, which rules
 * out variable names, converts generic syntax to backtick arity, then tries the declaring type,
 * the name as given and finally ResolveTypeName. ResolveTypeName tries aliased imports, namespace
 * imports, nested type names and corlib namespaces in that order, taking the first hit. Corlib
 * namespaces are fetched once and kept for the resolver's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.CodeTextWriter;
using JetBrains.Util;
using JetBrains.Util.Caches;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Utils;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Evaluation.TypeResolution
{
  public abstract class EvaluatorTypeResolver<TContext, TType, TValue> : IEvaluatorTypeResolver<TContext>
    where TContext : EvaluationContext
    where TType : class
    where TValue : class
  {
    private const int ApproximateCacheSize = 1000;

    [NotNull] private readonly IMetadataTools<IMetadataType, IMetadataMethod, IMetadataField, IMetadataProperty, IMetadataEvent> myTools;
    [NotNull] private readonly IRuntimeMetadataTools<TContext, TType, TValue, IMetadataMethod> myRuntimeTools;
    [NotNull] private readonly IExternalTypeResolver myTypeResolver;
    [NotNull] private readonly DirectMappedCache<SourceInfo, string> myResolvedCache = new DirectMappedCache<SourceInfo, string>(ApproximateCacheSize, SourceInfo.SourceInfoComparer);

    /// <summary>
    /// Filled on first use by GetNamespacesFromCorLib and never refreshed.
    /// </summary>
    [CanBeNull] private ISet<string> myNamespacesFromCorLib;

    [NotNull]
    protected ILogger Logger { get; }

    protected EvaluatorTypeResolver(
      [NotNull] IMetadataTools<IMetadataType, IMetadataMethod, IMetadataField, IMetadataProperty, IMetadataEvent> tools,
      [NotNull] IRuntimeMetadataTools<TContext, TType, TValue, IMetadataMethod> runtimeTools,
      [NotNull] IExternalTypeResolver typeResolver,
      [NotNull] ILogger logger)
    {
      myTools = tools;
      myRuntimeTools = runtimeTools;
      myTypeResolver = typeResolver;
      Logger = logger;
    }

    [NotNull] private readonly char[] myDot = {'.'};

    [CanBeNull]
    public string Resolve(TContext ctx, [NotNull] string identifier, [NotNull] SourceLocation location)
    {
      try
      {
        // Without a symbol URL there is no file to key the cache on, so nothing is resolved.
        if (DebugPathsUtils.IsNullOrEmpty(location.SymbolUrl))
          return null;

        var resolvedFileName = DebugPathsUtils.ResolveUserPathOrConvertUrl(location.SymbolUrl).Path;

        // The key uses the identifier, the resolved file and the line (as both start and end), so
        // the same name at another line is resolved afresh.
        var info = new SourceInfo(identifier, resolvedFileName, location.Line, location.Line);
        if (myResolvedCache.TryGetFromCache(info, out var resolved))
          return resolved;

        resolved = NeedUseExternalResolver(ctx)
          ? myTypeResolver.ResolveType(identifier, location)
          : DoResolve(ctx, identifier);

        // Only successes are cached; a null result is recomputed on every call.
        if (resolved != null)
          myResolvedCache.AddToCache(info, resolved);
        return resolved;
      }
      catch (Exception ex)
      {
        // Any failure, including one in the external resolver, is logged and reported as
        // unresolved instead of propagating.
        Logger.Error(ex, $"Failed to resolve type for {identifier}");
        return null;
      }
    }

    protected abstract bool NeedUseExternalResolver(TContext context);

    [CanBeNull, MustUseReturnValue]
    private string DoResolve([NotNull] TContext ctx, [NotNull] string identifier)
    {
      Logger.Trace($"ResolveType for {identifier} started");

      // Try to resolve as field.
      var metadataMethod = myRuntimeTools.GetCurrentMetadataMethod(ctx);
      if (metadataMethod == null)
        return null;

      // A variable available in the current method with this name shadows a type, so the
      // identifier is left unresolved.
      if (MetadataUtil.GetAvailableVariableNames<IMetadataType, IMetadataMethod, IMetadataField, IMetadataProperty, IMetadataEvent, TType, TValue, TContext>(myTools, myRuntimeTools, metadataMethod, ctx)
        .Contains(identifier))
        return null;

      // Convert generic to CLR name literal (`N).
      var clrTypeName = ConvertGenericToClr(identifier);

      // Try resolve using declaring type.
      var metadataType = myTools.GetDeclaringType(metadataMethod);
      // Matching the declaring type's short name, e.g. "Foo`1" inside Ns.Foo`1, yields that type's
      // full name directly.
      if (myTools.GetShortName(metadataType) == clrTypeName)
        return myTools.GetFullyQualifiedName(metadataType);

      // A name that is already reachable as written, such as a fully qualified one, is returned
      // unchanged.
      var resolvedType = myTools.TypeIsAvailable(clrTypeName, metadataMethod)
        ? clrTypeName
        : null;
      if (resolvedType == null)
        resolvedType = ResolveTypeName(ctx, metadataMethod, clrTypeName);

      Logger.Trace($"ResolveType for {identifier} ended");

      return resolvedType;
    }

    [CanBeNull, MustUseReturnValue]
    private string ResolveTypeName([NotNull] TContext context, [NotNull] IMetadataMethod metadataMethod, [NotNull] string clrTypeName)
    {
      string result;
      // #1 Check imports with alias.
      var availableImports = myRuntimeTools.GetAvailableImports(context);
      // Alias imports come first, so an alias wins over a same-named type reachable through a
      // namespace import.
      if ((result = TryResolveTypeWithAliases(clrTypeName, availableImports.Where(x => x.Alias != null), metadataMethod.Assembly)) != null)
        return result;

      // #2 Check imports with namespace.
      var namespacesFromImports = availableImports.SelectNotNull(x => x.TargetNamespace).ToSet();
      if ((result = TryResolveTypeWithNamespaces(metadataMethod, clrTypeName, namespacesFromImports)) != null)
        return result;

      // #3 Check imports with types
      var availableTypeNames = MetadataUtil.GetAvailableTypeNames<IMetadataType, IMetadataMethod>(myTools, metadataMethod);
      // Candidates here join an available type name and the identifier with '+', reaching nested
      // types such as Outer+Inner.
      if ((result = TryResolveTypeWithTypes(metadataMethod, clrTypeName, availableTypeNames)) != null)
        return result;

      // #4 Check assembly (collect set of namespaces from corlib).
      var namespacesFromCorlib = GetNamespacesFromCorLib(context);
      // Last resort: corlib namespaces, tried the same way as imported ones.
      return TryResolveTypeWithNamespaces(metadataMethod, clrTypeName, namespacesFromCorlib);
    }

    [NotNull]
    private ISet<string> GetNamespacesFromCorLib([NotNull] TContext context) =>
      myNamespacesFromCorLib ?? (myNamespacesFromCorLib = myRuntimeTools.GetNamespacesFromCorLib(context.WithAllowedInvokes()));

    [CanBeNull, MustUseReturnValue]
    private string TryResolveTypeWithTypes([NotNull] IMetadataMethod metadataMethod, [NotNull] string clrTypeName, [NotNull] ISet<string> availableTypeNames)
    {
      return TryResolveType(metadataMethod, clrTypeName, availableTypeNames, separator: '+');
    }

    [CanBeNull, MustUseReturnValue]
    private string TryResolveTypeWithNamespaces([NotNull] IMetadataMethod metadataMethod, [NotNull] string clrTypeName, [NotNull] ISet<string> availableNamespaces)
    {
      var prefixes = new List<string>();
      const char separator = '.';
      foreach (var @namespace in availableNamespaces)
      {
        // The identifier may name a namespace or one of its prefixes rather than a type; then it
        // is returned as is.
        if (@namespace == clrTypeName)
          return clrTypeName;

        var parts = @namespace.Split(myDot, StringSplitOptions.RemoveEmptyEntries);
        string template = null;
        foreach (var part in parts)
        {
          if (part == clrTypeName)
            return clrTypeName;

          // Builds growing prefixes: "System.Collections.Generic" yields "System",
          // "System.Collections" and "System.Collections.Generic", each kept as a candidate.
          template = template != null
            ? string.Format("{0}{1}{2}", template, separator, part)
            : part;

          if (template == clrTypeName)
            return clrTypeName;

          prefixes.Add(template);
        }
      }

      // For "List`1" the candidates become "System.List`1", "System.Collections.List`1" and
      // "System.Collections.Generic.List`1", checked in that order.
      return TryResolveType(metadataMethod, clrTypeName, prefixes, separator);
    }

    [CanBeNull, MustUseReturnValue]
    private string TryResolveTypeWithAliases([NotNull] string clrType, [NotNull] IEnumerable<IManagedImport> aliases, IMetadataAssembly assembly)
    {
      foreach (var importTarget in aliases)
      {
        if (importTarget.Alias == null)
          continue;
        
        // Alias matching is an exact ordinal comparison with the converted name.
        if (clrType != importTarget.Alias)
          continue;

        // An alias for a namespace resolves to the namespace itself. Otherwise the aliased type is
        // looked up in the method's assembly and rendered as C#.
        if (importTarget.TargetNamespace != null)
          return importTarget.TargetNamespace;

        var type = importTarget.TryResolveType(assembly);

        if (type.IsResolved)
          return type.RenderToCSharp(false);
      }

      return null;
    }

    [CanBeNull, MustUseReturnValue]
    private string TryResolveType([NotNull] IMetadataMethod metaMethod, [NotNull] string clrTypeName, [NotNull] IEnumerable<string> prefixes, char separator)
    {
      // Each candidate is prefix + separator + name. The first one that TypeIsAvailable accepts is
      // returned, and null when none is accepted.
      return prefixes.Select(x =>
      {
        var type = string.Format("{0}{1}{2}", x, separator, clrTypeName);
        return !myTools.TypeIsAvailable(type, metaMethod)
          ? null
          : type;
      }).FirstNotNull();
    }

    [MustUseReturnValue, NotNull]
    private static string ConvertGenericToClr([NotNull] string name)
    {
      // Names without '<' are not generic and pass through.
      var typeArgsStart = name.IndexOf('<');
      if (typeArgsStart == -1)
        return name;

      // index counts type arguments and starts at 1 for the first one. depth tracks nesting, so
      // the loop stops at the '>' that closes the first '<' and ignores anything after it.
      int index = 1;
      var depth = 0;
      var typeNameWithoutArguments = name.Substring(0, typeArgsStart);
      // Only the commas of the outer argument list count, so "A<B<C,D>,E>" gives "A`2" and
      // "A<B<C,D>>" gives "A`1".
      for (var i = typeArgsStart; i < name.Length; i++)
      {
        if (name[i] == '<')
          depth++;

        if (name[i] == '>' && --depth == 0)
          break;

        if (name[i] == ',' && depth == 1)
          index++;
      }

      return $"{typeNameWithoutArguments}`{index}";
    }
    
  }
}
