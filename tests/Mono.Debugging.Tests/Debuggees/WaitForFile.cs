using System;
using System.IO;
using System.Threading;

// Prints its first argument, runs a worker thread, then waits until the file named by its second
// argument exists, prints "done" and exits with code 3.
class WaitForFile
{
  static int Main(string[] args)
  {
    Console.WriteLine("started " + args[0]);
    var worker = new Thread(() => Console.Error.WriteLine("worker"));
    worker.Start();
    worker.Join();
    while (!File.Exists(args[1]))
      Thread.Sleep(50);
    Console.WriteLine("done");
    return 3;
  }
}
