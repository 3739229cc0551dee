/*
 * Helpers that match methods across a type hierarchy: they walk declared methods from a type up
 * through its base types, test override flags, compare signatures and find the method that
 * implements an interface method. FindImplementingInterfaceMethod walks the hierarchy twice. The
 * first pass accepts only explicit implementations. The second accepts any match by name and
 * signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MetadataLite.API.Formatting;

namespace MetadataLite.API
{
  public static class IMetadataMethodLiteEx
  {
    public static IEnumerable<IMetadataMethodLite> GetMethodsThroughHierarchy(this IMetadataTypeLite type)
    {
      // The walk ends when BaseType is null. A type's own methods come before those of its bases,
      // so FirstOrDefault prefers the most derived match.
      var current = type;
      while (current != null)
      {
        foreach (var method in current.GetMethods())
        {
          yield return method;
        }

        current = current.BaseType;
      }
    }

    public static bool CanOverrideByFlags(this IMetadataMethodLite derivedMethod, IMetadataMethodLite baseMethod)
    {
      if (!baseMethod.IsVirtual)
      {
        return false;
      }

      if (!derivedMethod.IsVirtual)
      {
        return false;
      }

      // A new-slot virtual method starts a fresh vtable slot, so it hides the base method instead
      // of overriding it.
      if (derivedMethod.IsNewSlot)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Explicit implementations are named with the interface's C# full name, a dot and the method name;
    /// isExplicit reports when that form matched.
    /// </summary>
    public static bool CanBeNonAbstractImplementationOfInterfaceMethod(this IMetadataMethodLite method, IMetadataMethodLite interfaceMethod, out bool isExplicit)
    {
      isExplicit = false;
      if (method.IsAbstract)
      {
        return false;
      }

      var interfaceMethodOwnerFqn = interfaceMethod.OwnerType.FormatCSharp(MetadataPropertyLiteEx.FQNOptions);
      var fullName = interfaceMethodOwnerFqn + "." + interfaceMethod.Name;
      // Example: for Dispose on System.IDisposable, a method named Dispose is an implicit match
      // and one named System.IDisposable.Dispose is an explicit match.
      if (method.Name == interfaceMethod.Name)
      {
        return SignaturesEqual(method, interfaceMethod);
      }
      else if (method.Name == fullName)
      {
        isExplicit = true;
        return SignaturesEqual(method, interfaceMethod);
      }

      return false;
    }

    public static bool SignaturesEqual(IMetadataMethodLite method1, IMetadataMethodLite method2)
    {
      if (method1.IsStatic != method2.IsStatic)
      {
        return false;
      }

      var parameters1 = method1.Parameters;
      var parameters2 = method2.Parameters;
      if (parameters1.Length != parameters2.Length)
      {
        return false;
      }

      for (var i = 0; i < parameters1.Length; i++)
      {
        var parameter1 = parameters1[i];
        var parameter2 = parameters2[i];

        // Only static-ness, parameter count and parameter types are compared; return types and
        // parameter names are ignored.
        if (!parameter1.Type.Equals(parameter2.Type))
        {
          return false;
        }
      }

      return true;
    }

    [CanBeNull]
    public static IMetadataMethodLite FindImplementingInterfaceMethod(this IMetadataTypeLite type, IMetadataMethodLite interfaceMethod)
    {
      var matchingMethod = type.GetMethodsThroughHierarchy().FirstOrDefault(
        method => method.CanBeNonAbstractImplementationOfInterfaceMethod(interfaceMethod, out var isExplicit) && isExplicit is true //_best quality
      );
      if (matchingMethod != null)
      {
        return matchingMethod;
      }

      // This second pass also accepts implicit matches and returns null when no method in the
      // hierarchy fits.
      return type.GetMethodsThroughHierarchy().FirstOrDefault(
        method => method.CanBeNonAbstractImplementationOfInterfaceMethod(interfaceMethod, out var isExplicit)
      );
    }
  }
}
