// Stand-in for JetBrains.Annotations' ItemNotNullAttribute: a code-analysis marker with no run-time behaviour.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class ItemNotNullAttribute : Attribute
  {
  }
}
