/*
 * A debuggee whose Main runs a short loop through aliased namespaces and adds the result of an
 * async method, giving it several sequence points and a state machine.
 */
using System.Text;
using System.Threading.Tasks;
using IO = System.IO;
using Sb = System.Text.StringBuilder;
public static class Program
{
  public static int Main(string[] args)
  {
    var count = args.Length;
    for (var i = 0; i < 2; i++)
    {
      var text = new StringBuilder().Append(i).ToString();
      count += text.Length + IO.Path.GetFileName(text).Length;
    }
    return Run().Result + count;
  }

  private static async Task<int> Run()
  {
    await Task.Yield();
    return 1;
  }
}
