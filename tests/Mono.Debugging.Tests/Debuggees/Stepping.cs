using System;
using System.Diagnostics;

// Calls that the stepping tests step over, into and out of. The tests find lines by their comments.
class Stepping
{
  static int Answer
  {
    get { return 42; }
  }

  static int Add(int a, int b)
  {
    var sum = a + b; // in Add
    return sum;
  }

  [DebuggerHidden]
  static int Hidden(int x)
  {
    return x + 1;
  }

  static int First()
  {
    return 1; // in First
  }

  static int Second()
  {
    return 2; // in Second
  }

  static void Main()
  {
    var a = Add(1, 2); // start
    var b = Add(a, 3); // second call
    var c = Answer; // get
    var d = Hidden(c); // hidden
    Console.WriteLine(First() + Second()); // two calls
  }
}
