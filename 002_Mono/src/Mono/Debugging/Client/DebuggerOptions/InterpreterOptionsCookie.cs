/*
 * Temporarily applies a modified set of interpreter flags to a debugger session. The constructor
 * starts from a new InterpreterOptions.Default, lets the caller change it, then copies every
 * settable property onto the session's existing InterpreterOptions object. Dispose copies Default
 * back, so disposal restores the defaults, not whatever the session held before.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Mono.Debugging.Client.DebuggerOptions
{
  public class InterpreterOptionsCookie : IDisposable
  {
    private readonly IDebuggerSession mySession;

    public InterpreterOptionsCookie(IDebuggerSession              session,
                                    Action<IInterpreterOptions> modifier)
    {
      mySession = session;
      
      var newOptions = InterpreterOptions.Default;
      modifier(newOptions);

      UpdateSessionInterpreterOptions(mySession, newOptions);
    }

    public void Dispose()
    {
      // Reset to the default options when the cookie is disposed
      UpdateSessionInterpreterOptions(mySession, InterpreterOptions.Default);
    }

    private static void UpdateSessionInterpreterOptions(IDebuggerSession session,
                                                        IInterpreterOptions newOptions)
    {
      var propertiesToModify = typeof(InterpreterOptions).GetProperties()
        .Where(x => x.SetMethod != null)
        .ToArray();

      foreach (var prop in propertiesToModify)
      {
        // Writes into the session's current options object property by property. That object must
        // be an InterpreterOptions, or reflection's SetValue throws.
        prop.SetValue(session.Options.EvaluationOptions.InterpreterOptions, prop.GetValue(newOptions));
      }
    }
  }
}
