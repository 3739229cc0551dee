/*
 * A debuggee for stepping: Main calls A and B on one line and waits on an async method, while
 * Hidden holds a #line hidden statement and Pair formats a tuple.
 */
using System;
using System.Threading.Tasks;

class CorStepping
{
  static int A(int x)
  {
    return x + 1;
  }

  static int B(int x)
  {
    return x * 2;
  }

  static void Main()
  {
    int v = 1;
    v = A(v) + B(v);
    Console.WriteLine(v);
    Later().Wait();
  }

  static async Task<int> Later()
  {
    await Task.Yield();
    return 1;
  }

  static int Hidden(int x)
  {
    x++;
#line hidden
    x--;
#line default
    return x;
  }

  static string Pair()
  {
    var text = (1, 2).ToString();
    return text;
  }
}
