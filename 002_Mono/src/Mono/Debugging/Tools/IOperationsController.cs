namespace Mono.Debugging.Tools
{
  /// <summary>
  /// Runs the session's cancellable operations and cancels them.
  /// </summary>
  public interface IOperationsController
  {
  }
}
