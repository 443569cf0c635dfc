// Stand-in for BRGInstaller.exe, which this repository calls and does not hold. It only records
// each call: the arguments go, as one line, to BRGInstaller.log in its own folder and to standard
// output. When BRGINSTALLER_FAIL names the function given after /f, it fails with exit code 1.
using System;
using System.IO;

namespace BRGInstaller
{
  class Program
  {
    static int Main( string[] inArgs )
    {
      string lLine = string.Join( " ", inArgs );
      File.AppendAllText( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "BRGInstaller.log" ), lLine + Environment.NewLine );
      Console.WriteLine( lLine );

      string lSystem = doGetArgument( inArgs, "/s" );
      string lFunction = doGetArgument( inArgs, "/f" );
      if ( null == lFunction || lFunction != Environment.GetEnvironmentVariable( "BRGINSTALLER_FAIL" ) ) return 0;
      Console.Error.WriteLine( "BRGInstaller failed : system " + lSystem + ", function " + lFunction );
      return 1;
    }

    /// <summary>
    /// Gives the value after inName, or null when there is none.
    /// </summary>
    private static string doGetArgument( string[] inArgs, string inName )
    {
      int lIndex = Array.IndexOf( inArgs, inName );
      if ( lIndex < 0 || inArgs.Length <= lIndex + 1 ) return null;
      return inArgs[ lIndex + 1 ];
    }
  }
}
