namespace Mono.Debugging.Tools
{
  /// <summary>
  /// A cancellable operation that also tells when it has completed.
  /// </summary>
  public interface ICompletedCancellationCookie : ICancellationCookie
  {
  }
}
