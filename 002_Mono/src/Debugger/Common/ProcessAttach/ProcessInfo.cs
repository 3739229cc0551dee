namespace Debugger.Common.ProcessAttach
{
  /// <summary>
  /// A process: its id and name.
  /// </summary>
  public class ProcessInfo
  {
    public ProcessInfo(long id, string name)
    {
      Id = id;
      Name = name;
    }

    public long Id { get; }

    public string Name { get; }
  }
}
