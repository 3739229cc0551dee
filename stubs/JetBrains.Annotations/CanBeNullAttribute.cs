// Stand-in for JetBrains.Annotations' CanBeNullAttribute: a code-analysis marker with no run-time behaviour.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class CanBeNullAttribute : Attribute
  {
  }
}
