using System;
using System.IO;
using System.Threading;

// Prints "started", waits until the file named by its argument exists, then calls Later.Run.
class RuntimeSymbols
{
  static void Main(string[] args)
  {
    Console.WriteLine("started");
    while (!File.Exists(args[0]))
      Thread.Sleep(50);
    Later.Run();
  }
}

class Later
{
  public static void Run()
  {
    Console.WriteLine("later"); // in Later
  }
}
