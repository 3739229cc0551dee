/*
 * Frameless execution info that adds optional delegate source info to the method identity,
 * qualified name and user-code flag kept by its base class.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Client.Values.DelegateSubscribers;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class AsyncDelegateExecutionInfo : NoFrameExecutionInfo
  {
    public AsyncDelegateExecutionInfo(
      Guid? mvid,
      uint? methodToken,
      [NotNull] string methodQualifiedName,
      bool isUserCode,
      DelegateSourceInfo? delegateSourceInfo
    ) : base(mvid, methodToken, methodQualifiedName, isUserCode)
    {
      DelegateSourceInfo = delegateSourceInfo;
    }

    public DelegateSourceInfo? DelegateSourceInfo { get; }
  }
}
