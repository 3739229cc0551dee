/*
 * Supplies cancellation plumbing that cannot cancel anything. Work runs at once on the caller's
 * thread with CancellationToken.None, cancel requests are ignored, and each cookie request returns
 * a new cookie whose token is None.
 */
using System;
using System.Threading;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyOperationsController : IOperationsController
  {
    public void CancelAllOperations()
    {
    }

    public void CancelAllOperations(CancellationPolicy cancellationPolicy = CancellationPolicy.OnSessionContinue)
    {
    }

    /// <summary>
    /// The action runs synchronously before this method returns, and any exception it throws
    /// reaches the caller. The description is not used.
    /// </summary>
    public void PerformWithCancellationToken(Action<CancellationToken> action, string description = "")
    {
      action(CancellationToken.None);
    }

    public T PerformWithCancellationToken<T>(Func<CancellationToken, T> func, string description = "")
    {
      return func(CancellationToken.None);
    }

    public ICancellationCookie GetCancellationCookie(string description = "",
      CancellationPolicy cancellationPolicy = CancellationPolicy.OnSessionContinue)
    {
      return new DummyCancellationCookie();
    }

    public ICancellationCookie GetCancellationCookie(string description = "")
    {
      return new DummyCancellationCookie();
    }

    public ICompletedCancellationCookie GetCompletedCancellationCookie(string description = "")
    {
      return new DummyCompletedCancellationCookie();
    }
  }

  /// <summary>
  /// Dispose does nothing, and TryUpdatePolicy returns false without storing the policy.
  /// </summary>
  public class DummyCancellationCookie : ICancellationCookie
  {
    public void Dispose()
    {
    }

    public DummyCancellationCookie()
    {
      Token = CancellationToken.None;
    }
    public CancellationToken Token { get;  }

    public bool TryUpdatePolicy(CancellationPolicy cancellationPolicy)
    {
      return false;
    }
  }

  /// <summary>
  /// IsCompleted has no setter and reads false, and CallAfterComplete discards the action without
  /// running it.
  /// </summary>
  public class DummyCompletedCancellationCookie : DummyCancellationCookie, ICompletedCancellationCookie
  {
    public bool IsCompleted { get;  }
    public void CallAfterComplete(Action action)
    {
    }
  }
  
}
