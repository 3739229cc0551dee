// Replacement for JetBrains.Metadata's loader: reads assemblies from their files with Mono.Cecil and
// keeps one wrapper per assembly, type, method and type parameter, so that wrappers compare by
// reference. Referenced assemblies are found beside the file and in the runtime's folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataLoader : IDisposable
  {
    private readonly DefaultAssemblyResolver myResolver = new DefaultAssemblyResolver();
    private readonly Dictionary<ModuleDefinition, MetadataAssembly> myAssemblies = new Dictionary<ModuleDefinition, MetadataAssembly>();
    private readonly Dictionary<TypeDefinition, MetadataTypeInfo> myTypes = new Dictionary<TypeDefinition, MetadataTypeInfo>();
    private readonly Dictionary<MethodDefinition, MetadataMethod> myMethods = new Dictionary<MethodDefinition, MetadataMethod>();
    private readonly Dictionary<GenericParameter, MetadataGenericParameter> myGenericParameters = new Dictionary<GenericParameter, MetadataGenericParameter>();

    /// <summary>
    /// Reads the assembly at <paramref name="path"/>; throws when the file is no assembly.
    /// </summary>
    [NotNull]
    public IMetadataAssembly LoadFrom([NotNull] string path)
    {
      myResolver.AddSearchDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
      var assembly = AssemblyDefinition.ReadAssembly(path, new ReaderParameters { AssemblyResolver = myResolver });
      return GetAssembly(assembly.MainModule);
    }

    [NotNull]
    internal MetadataAssembly GetAssembly([NotNull] ModuleDefinition module)
    {
      if (!myAssemblies.TryGetValue(module, out var assembly))
        myAssemblies[module] = assembly = new MetadataAssembly(module, this);
      return assembly;
    }

    [NotNull]
    internal MetadataTypeInfo GetTypeInfo([NotNull] TypeDefinition definition)
    {
      if (!myTypes.TryGetValue(definition, out var typeInfo))
        myTypes[definition] = typeInfo = new MetadataTypeInfo(definition, this);
      return typeInfo;
    }

    [NotNull]
    internal MetadataMethod GetMethod([NotNull] MethodDefinition definition)
    {
      if (!myMethods.TryGetValue(definition, out var method))
        myMethods[definition] = method = new MetadataMethod(definition, this);
      return method;
    }

    [CanBeNull]
    internal MetadataAssembly ResolveAssembly([NotNull] AssemblyNameReference reference)
    {
      try
      {
        var assembly = myResolver.Resolve(reference);
        return assembly == null ? null : GetAssembly(assembly.MainModule);
      }
      catch (AssemblyResolutionException)
      {
        return null;
      }
    }

    /// <summary>
    /// Null when the definition can't be found.
    /// </summary>
    [CanBeNull]
    internal TypeDefinition Resolve([NotNull] TypeReference reference)
    {
      try
      {
        return reference.Resolve();
      }
      catch (AssemblyResolutionException)
      {
        return null;
      }
    }

    [CanBeNull]
    internal MethodDefinition Resolve([NotNull] MethodReference reference)
    {
      try
      {
        return reference.Resolve();
      }
      catch (AssemblyResolutionException)
      {
        return null;
      }
    }

    /// <summary>
    /// The type a signature names; NullType.Instance when its definition can't be found.
    /// </summary>
    [NotNull]
    internal IMetadataType GetType([NotNull] TypeReference reference)
    {
      switch (reference)
      {
        case GenericInstanceType instance:
          return GetType(instance.ElementType) is IMetadataClassType definition
            ? new MetadataClassType(definition.Type, instance.GenericArguments.Select(GetType).ToArray())
            : (IMetadataType) NullType.Instance;
        case ArrayType array:
          return new MetadataArrayType(GetType(array.ElementType), (uint) array.Rank);
        case PointerType pointer:
          return new MetadataPointerType(GetType(pointer.ElementType));
        case ByReferenceType byReference:
          return new MetadataReferenceType(GetType(byReference.ElementType));
        case GenericParameter parameter:
          return GetGenericParameter(parameter) is { } typeParameter
            ? new MetadataTypeParameterReferenceType(typeParameter)
            : (IMetadataType) NullType.Instance;
        case FunctionPointerType _:
          return NullType.Instance;
        case TypeSpecification specification:
          // Modifiers (modreq, modopt), pinned and sentinel types: the type they wrap.
          return GetType(specification.ElementType);
        default:
          var resolved = Resolve(reference);
          return resolved == null ? (IMetadataType) NullType.Instance : new MetadataClassType(GetTypeInfo(resolved), new IMetadataType[0]);
      }
    }

    /// <summary>
    /// The type parameter of the owner's definition; null when the owner can't be resolved.
    /// </summary>
    [CanBeNull]
    internal MetadataGenericParameter GetGenericParameter([NotNull] GenericParameter parameter)
    {
      IGenericParameterProvider owner = parameter.Owner is TypeReference type ? (IGenericParameterProvider) Resolve(type)
        : parameter.Owner is MethodReference method ? Resolve(method) : null;
      if (owner == null || parameter.Position >= owner.GenericParameters.Count)
        return null;
      var definition = owner.GenericParameters[parameter.Position];
      if (!myGenericParameters.TryGetValue(definition, out var result))
        myGenericParameters[definition] = result = new MetadataGenericParameter(definition, this);
      return result;
    }

    [NotNull, ItemNotNull]
    internal IMetadataCustomAttribute[] GetCustomAttributes([NotNull] ICustomAttributeProvider provider) =>
      provider.CustomAttributes.Select(attribute => (IMetadataCustomAttribute) new MetadataCustomAttribute(attribute, this)).ToArray();

    internal static bool HasCustomAttribute([NotNull] ICustomAttributeProvider provider, string attributeName) =>
      provider.CustomAttributes.Any(attribute => attribute.AttributeType.FullName.Replace('/', '+') == attributeName);

    public void Dispose()
    {
      foreach (var module in myAssemblies.Keys)
        module.Dispose();
      myResolver.Dispose();
    }
  }
}
