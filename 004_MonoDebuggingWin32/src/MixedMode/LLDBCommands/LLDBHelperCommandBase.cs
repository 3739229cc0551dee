using System;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// A command for requests of type TArg whose answer is a TResult. Commands run on the session's
  /// main thread unless they say otherwise.
  /// </summary>
  public abstract class LLDBHelperCommandBase<TArg, TResult> : ILLDBHelperCommand where TArg : struct
  {
    public abstract TResult Execute(TArg arg);

    public virtual bool RequiresMainThread => true;

    public Type RequestType => typeof(TArg);

    public object ReadRequest(MemoryMapperManager manager) => manager.ReadRequest<TArg>();

    object ILLDBHelperCommand.Execute(object request) => Execute((TArg)request);

    /// <summary>
    /// Answers a bool or a ulong as it is.
    /// </summary>
    public virtual void SendRequest(object arg, MemoryMapperManager manager)
    {
      switch (arg)
      {
        case bool answer:
          manager.SetAnswer(answer);
          return;
        case ulong answer:
          manager.SetAnswer(answer);
          return;
      }
    }
  }
}
