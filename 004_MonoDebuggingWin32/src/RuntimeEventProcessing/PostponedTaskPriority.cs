/*
 * Two priority levels, and Low comes first, so it is the enum's default.
 */
namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  public enum PostponedTaskPriority
  {
    Low,
    Normal
  }
}
