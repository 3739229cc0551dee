namespace Mono.Debugging.Client
{
  /// <summary>
  /// Makes the checker that compares source files with the hashes in the symbols.
  /// </summary>
  public interface ISourceHashCheckerProvider
  {
    SourceHashChecker GetSourceHashChecker();
  }
}
