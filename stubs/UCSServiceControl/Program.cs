// Stand-in for UCSServiceControl.exe, which this repository calls and does not hold. It only records
// each call: the arguments go, as one line, to UCSServiceControl.log in its own folder and to
// standard output.
using System;
using System.IO;

namespace UCSServiceControl
{
  class Program
  {
    static void Main( string[] inArgs )
    {
      string lLine = string.Join( " ", inArgs );
      File.AppendAllText( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "UCSServiceControl.log" ), lLine + Environment.NewLine );
      Console.WriteLine( lLine );
    }
  }
}
