namespace Mono.Debugging.Tools
{
  /// <summary>
  /// One cancellable operation of the session.
  /// </summary>
  public interface ICancellationCookie
  {
  }
}
