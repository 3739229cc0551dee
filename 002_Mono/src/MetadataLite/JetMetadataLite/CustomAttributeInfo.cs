/*
 * Rebuilds real System.Diagnostics attribute objects from metadata descriptions of custom
 * attributes. The declaring type of each attribute's constructor picks the attribute. Its
 * constructor arguments and named property values then fill the new instance. Every other
 * attribute, and any attribute whose argument count does not match, is skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
  public static class CustomAttributeInfo
  {
    /// <summary>
    /// Instances of the debugger attributes of System.Diagnostics that the entity carries
    /// (DebuggerBrowsable, DebuggerDisplay, DebuggerHidden, DebuggerStepThrough, DebuggerNonUserCode),
    /// built from their constructor and named arguments. Other attributes are left out.
    /// </summary>
    [NotNull, ItemNotNull]
    public static IReadOnlyList<Attribute> GetKnownAttributes([NotNull] IMetadataEntityLite entity)
    {
      var result = new List<Attribute>();
      foreach (var attribute in entity.CustomAttributes)
      {
        var arguments = attribute.ConstructorArguments;
        // A null constructor makes the switch value null, which matches no case, so that attribute
        // is skipped.
        switch (attribute.UsedConstructor?.DeclaringType.FullName)
        {
          case "System.Diagnostics.DebuggerBrowsableAttribute" when arguments.Count == 1:
            // Convert.ToInt32 accepts the boxed value whatever integral type it was stored as
            // before the cast to the enum.
            result.Add(new DebuggerBrowsableAttribute((DebuggerBrowsableState) Convert.ToInt32(arguments[0].Value)));
            break;
          case "System.Diagnostics.DebuggerDisplayAttribute" when arguments.Count == 1:
            // Name and Type stay null when the attribute does not set them, because GetNamedValue
            // then returns null.
            result.Add(new DebuggerDisplayAttribute((string) arguments[0].Value)
            {
              Name = (string) GetNamedValue(attribute, nameof(DebuggerDisplayAttribute.Name)),
              Type = (string) GetNamedValue(attribute, nameof(DebuggerDisplayAttribute.Type))
            });
            break;
          case "System.Diagnostics.DebuggerHiddenAttribute":
            result.Add(new DebuggerHiddenAttribute());
            break;
          case "System.Diagnostics.DebuggerStepThroughAttribute":
            result.Add(new DebuggerStepThroughAttribute());
            break;
          case "System.Diagnostics.DebuggerNonUserCodeAttribute":
            result.Add(new DebuggerNonUserCodeAttribute());
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the value of the first initialized property with that exact name, or null when none
    /// is set.
    /// </summary>
    [CanBeNull]
    private static object GetNamedValue([NotNull] IMetadataCustomAttributeLite attribute, [NotNull] string name) =>
      attribute.InitializedProperties.FirstOrDefault(initialization => initialization.Property.Name == name)?.Value.Value;
  }
}
