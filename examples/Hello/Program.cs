/*
 * A sample program. A worker thread writes a line to standard error and is joined. Then the
 * program greets the first argument, or "world" when there is none.
 */
using System;
using System.Threading;

namespace Hello
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      var name = args.Length > 0 ? args[0] : "world";
      var worker = new Thread(() => Console.Error.WriteLine("worker thread says hi"));
      worker.Start();
      worker.Join();
      Console.WriteLine("Hello, " + name + "!");
    }
  }
}
