// Stand-in for JetBrains.Annotations' PureAttribute: a code-analysis marker with no run-time behaviour.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class PureAttribute : Attribute
  {
  }
}
