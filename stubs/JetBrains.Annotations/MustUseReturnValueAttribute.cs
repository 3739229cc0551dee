// Stand-in for JetBrains.Annotations' MustUseReturnValueAttribute: a code-analysis marker with no run-time behaviour.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class MustUseReturnValueAttribute : Attribute
  {
  }
}
