using System;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An evaluation can't be done or failed; the message is formatted from a format and its arguments.
  /// </summary>
  public class EvaluatorException : Exception
  {
    public EvaluatorException(string format, params object[] args)
      : base(string.Format(format, args))
    {
    }
  }
}
