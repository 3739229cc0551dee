namespace Mono.Debugging.Utils
{
  /// <summary>
  /// A value that is made on first use and made again once it is no longer valid.
  /// </summary>
  public interface IInvalidatableValue<TValue>
  {
  }
}
