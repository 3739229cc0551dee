// Replacement for JetBrains.Metadata's assembly: an assembly read by Mono.Cecil, by name and by token.
using System;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;
using MethodSpecification = JetBrains.Metadata.Reader.API.MethodSpecification;
using MetadataToken = JetBrains.Metadata.Access.MetadataToken;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataAssembly : IMetadataAssembly, IMetadataAssemblyInternals
  {
    private readonly ModuleDefinition myModule;
    private readonly MetadataLoader myLoader;

    internal MetadataAssembly([NotNull] ModuleDefinition module, [NotNull] MetadataLoader loader)
    {
      myModule = module;
      myLoader = loader;
    }

    public AssemblyName AssemblyName => myModule.Assembly == null ? null : new AssemblyName(myModule.Assembly.FullName);

    public string Location => myModule.FileName;

    public IMetadataAssemblyInternals Internals => this;

    public System.Guid Mvid => myModule.Mvid;

    public IMetadataTypeInfo[] GetTypes() =>
      myModule.GetTypes().Select(type => (IMetadataTypeInfo) myLoader.GetTypeInfo(type)).ToArray();

    public IMetadataTypeInfo GetTypeInfoFromQualifiedName(string qualifiedName, bool caseSensitive)
    {
      var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
      return GetTypes().FirstOrDefault(type => string.Equals(type.FullyQualifiedName, qualifiedName, comparison));
    }

    public IMetadataType GetTypeFromQualifiedName(string qualifiedName, bool caseSensitive)
    {
      var typeInfo = GetTypeInfoFromQualifiedName(qualifiedName, caseSensitive) ??
                     myModule.AssemblyReferences.Select(myLoader.ResolveAssembly)
                       .Select(assembly => assembly?.GetTypeInfoFromQualifiedName(qualifiedName, caseSensitive))
                       .FirstOrDefault(type => type != null);
      return typeInfo?.ToClassType() ?? (IMetadataType) NullType.Instance;
    }

    public IMetadataTypeInfo GetTypeInfoFromToken(MetadataToken token) =>
      (GetTypeFromToken(token) as IMetadataClassType)?.Type;

    public IMetadataAssembly GetCorlib()
    {
      var corlibObject = myLoader.Resolve(myModule.TypeSystem.Object);
      return corlibObject == null ? null : myLoader.GetAssembly(corlibObject.Module);
    }

    public IMetadataType GetTypeFromToken(MetadataToken token)
    {
      if (!token.IsTypeDef && !token.IsTypeRef && !token.IsTypeSpec)
        return null;
      var type = myModule.LookupToken((int) token.Value) as TypeReference;
      var result = type == null ? null : myLoader.GetType(type);
      return result is NullType ? null : result;
    }

    public MethodSpecification GetMethodFromToken(MetadataToken token) => GetMethodFromToken(token, null);

    /// <summary>
    /// Mono.Cecil reads a signature's type parameters bound to their owners already, so the context
    /// is not needed to tell them apart.
    /// </summary>
    public MethodSpecification GetMethodFromToken(MetadataToken token, TypeDecodeContext context)
    {
      if (!(myModule.LookupToken((int) token.Value) is MethodReference reference))
        return null;
      var instance = reference as GenericInstanceMethod;
      var definition = myLoader.Resolve(instance?.ElementMethod ?? reference);
      if (definition == null)
        return null;
      var owner = myLoader.GetType(reference.DeclaringType) as IMetadataClassType;
      return new MethodSpecification(myLoader.GetMethod(definition), owner,
        instance?.GenericArguments.Select(myLoader.GetType).ToArray());
    }

    public override string ToString() => myModule.Assembly?.FullName ?? myModule.Name;
  }
}
