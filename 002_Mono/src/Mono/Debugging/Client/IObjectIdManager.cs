/*
 * Manages labelled object ids on debugger values. It checks support, creates ids, looks them up
 * and removes them by value or by label, and lists every label. It also refreshes handles and
 * registers listeners bound to a Lifetime.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client
{
  [HiddenService]
  public interface IObjectIdManager
  {
    bool IsValueSupported(IValue value);
    string MakeObjectId([NotNull] IValue value, [NotNull] string label);
    void RemoveObjectId([NotNull] IValue value);
    void RemoveObjectId([NotNull] string label);
    string GetObjectId([NotNull] IValue value);
    void RefreshHandles();
    ICollection<string> AllMarkers { get; }

    void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime);
  }
}
