/*
 * Checks that exactly three arguments were given, then runs one KZZ session in a fixed order,
 * login first and logout last, printing each reply string as it comes.
 */
using System;

namespace KzzOLCOMlib.Example
{
  /// <summary>
  /// Runs one session through KZZ and prints each reply: KzzExample REQUEST DATA VERIFICATION-TYPE.
  /// </summary>
  internal static class Program
  {
    private static int Main(string[] args)
    {
      if (args.Length != 3)
      {
        Console.Error.WriteLine("usage: KzzExample REQUEST DATA VERIFICATION-TYPE");
        return 2;
      }

      var kzz = new KZZ();
      Console.WriteLine("Login:        " + kzz.Login(null, -1));
      Console.WriteLine("GetKZZ:       " + kzz.GetKZZ());
      Console.WriteLine("GetData:      " + kzz.GetData(args[0]));
      Console.WriteLine("SetData:      " + kzz.SetData(args[1]));
      // int.Parse throws on a non-numeric third argument, after the earlier calls have already
      // run.
      Console.WriteLine("VerifySystem: " + kzz.VerifySystem(int.Parse(args[2])));
      Console.WriteLine("Logout:       " + kzz.Logout());
      return 0;
    }
  }
}
