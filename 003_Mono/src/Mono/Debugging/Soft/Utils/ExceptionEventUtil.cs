using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Utils
{
  public static class ExceptionEventUtil
  {
    /// <summary>
    /// An exception after which the thread's stack can't be trusted to be walked or run code on: a
    /// stack overflow, or running out of memory.
    /// </summary>
    public static bool IsDangerousExceptionEvent([NotNull] this ExceptionEvent exceptionEvent)
    {
      var typeName = exceptionEvent.Exception?.Type.FullName;
      return typeName == "System.StackOverflowException" || typeName == "System.OutOfMemoryException";
    }
  }
}
