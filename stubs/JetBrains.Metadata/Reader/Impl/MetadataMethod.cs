// Replacement for JetBrains.Metadata's method: a Mono.Cecil MethodDefinition.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;
using MetadataToken = JetBrains.Metadata.Access.MetadataToken;
using MethodSpecification = JetBrains.Metadata.Reader.API.MethodSpecification;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataMethod : IMetadataMethod
  {
    private readonly MethodDefinition myDefinition;
    private readonly MetadataLoader myLoader;

    internal MetadataMethod([NotNull] MethodDefinition definition, [NotNull] MetadataLoader loader)
    {
      myDefinition = definition;
      myLoader = loader;
    }

    public string Name => myDefinition.Name;
    public MetadataToken Token => new MetadataToken(myDefinition.MetadataToken.ToUInt32());
    public IMetadataTypeInfo DeclaringType => myLoader.GetTypeInfo(myDefinition.DeclaringType);
    public IMetadataReturnValue ReturnValue => new MetadataReturnValue(myLoader.GetType(myDefinition.ReturnType));

    public IMetadataParameter[] Parameters =>
      myDefinition.Parameters.Select(parameter => (IMetadataParameter) new MetadataParameter(parameter.Name, myLoader.GetType(parameter.ParameterType))).ToArray();

    /// <summary>
    /// The interface methods this method implements: those it overrides explicitly, and those of its
    /// type's interfaces it implements by name and signature.
    /// </summary>
    public IList<MethodSpecification> ImplementedMethods
    {
      get
      {
        var result = myDefinition.Overrides.Select(ToSpecification).Where(spec => spec != null).ToList();
        if (!myDefinition.IsVirtual || !myDefinition.IsPublic)
          return result;
        foreach (var implemented in myDefinition.DeclaringType.Interfaces)
        {
          var interfaceType = myLoader.Resolve(implemented.InterfaceType);
          var method = interfaceType?.Methods.FirstOrDefault(candidate => candidate.Name == myDefinition.Name &&
            candidate.Parameters.Select(p => p.ParameterType.FullName).SequenceEqual(myDefinition.Parameters.Select(p => p.ParameterType.FullName)));
          if (method != null && result.All(spec => spec.Method.Name != method.Name || spec.OwnerType.Type.FullyQualifiedName != interfaceType.FullName))
            result.Add(new MethodSpecification(myLoader.GetMethod(method), myLoader.GetType(implemented.InterfaceType) as IMetadataClassType));
        }
        return result;
      }
    }

    [CanBeNull]
    private MethodSpecification ToSpecification([NotNull] MethodReference reference)
    {
      var definition = myLoader.Resolve(reference);
      return definition == null ? null : new MethodSpecification(myLoader.GetMethod(definition), myLoader.GetType(reference.DeclaringType) as IMetadataClassType);
    }

    public IMetadataGenericParameter[] TypeParameters =>
      myDefinition.GenericParameters.Select(parameter => (IMetadataGenericParameter) myLoader.GetGenericParameter(parameter)).ToArray();

    public bool IsPrivate => myDefinition.IsPrivate;
    public bool IsPublic => myDefinition.IsPublic;
    public bool IsFamily => myDefinition.IsFamily;
    public bool IsFamilyAndAssembly => myDefinition.IsFamilyAndAssembly;
    public bool IsFamilyOrAssembly => myDefinition.IsFamilyOrAssembly;
    public bool IsAssembly => myDefinition.IsAssembly;
    public bool IsStatic => myDefinition.IsStatic;
    public bool IsVirtual => myDefinition.IsVirtual;
    public bool IsNewSlot => myDefinition.IsNewSlot;
    public bool IsAbstract => myDefinition.IsAbstract;
    public bool IsSpecialName => myDefinition.IsSpecialName;
    public bool IsRuntimeSpecialName => myDefinition.IsRuntimeSpecialName;
    public IMetadataCustomAttribute[] CustomAttributes => myLoader.GetCustomAttributes(myDefinition);
    public bool HasCustomAttribute(string attributeName) => MetadataLoader.HasCustomAttribute(myDefinition, attributeName);
    public override string ToString() => myDefinition.FullName;
  }
}
