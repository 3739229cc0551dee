using System;

// Calls Twice twice, throws a MyException that it catches, then, given an argument, one that
// nothing catches. The tests find lines by their comments.
class Breakpoints
{
  static int Twice(int x)
  {
    var y = x * 2; // in Twice
    return y;
  }

  static void Main(string[] args)
  {
    Console.WriteLine(Twice(1) + Twice(2));
    try
    {
      throw new MyException();
    }
    catch (MyException)
    {
    }

    // no code
    if (args.Length > 0)
      throw new MyException();
  }
}

class MyException : Exception
{
}
