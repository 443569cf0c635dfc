// Example host, not part of the product. It does the setup host's part (InstallUtil on Windows),
// which Mono's installutil.exe and its empty Installer base methods don't: it loads an assembly,
// gives each [RunInstaller(true)] installer a Context from /name=value arguments, and runs the
// install (then Rollback on failure, or Commit and OnCommitted) or, with /u, OnBeforeUninstall and
// Uninstall.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace InstallHost
{
  class Program
  {
    static int Main( string[] inArgs )
    {
      try
      {
        bool lUninstall = false;
        string lAssemblyPath = null;
        InstallContext lContext = new InstallContext();
        foreach ( string lArg in inArgs )
        {
          int lIndex = lArg.IndexOf( '=' );
          if ( "/u" == lArg ) lUninstall = true;
          else if ( lArg.StartsWith( "/" ) && 0 < lIndex ) lContext.Parameters[ lArg.Substring( 1, lIndex - 1 ) ] = lArg.Substring( lIndex + 1 ); // the value as typed, as InstallUtil passes it
          else lAssemblyPath = lArg;
        }
        if ( null == lAssemblyPath ) throw new ArgumentException( "usage: InstallHost.exe [/u] [/name=value ...] <assembly>" );

        foreach ( Type lType in Assembly.LoadFrom( lAssemblyPath ).GetExportedTypes() )
        {
          RunInstallerAttribute lAttribute = (RunInstallerAttribute)Attribute.GetCustomAttribute( lType, typeof( RunInstallerAttribute ) );
          if ( ! typeof( Installer ).IsAssignableFrom( lType ) || null == lAttribute || ! lAttribute.RunInstaller ) continue;

          Installer lInstaller = (Installer)Activator.CreateInstance( lType );
          lInstaller.Context = lContext;
          IDictionary lState = new Hashtable();
          if ( lUninstall )
          {
            doInvoke( lInstaller, "OnBeforeUninstall", lState );
            lInstaller.Uninstall( lState );
          }
          else if ( ! doInstall( lInstaller, lState ) ) return 1;
          Console.WriteLine( lType.FullName + ( lUninstall ? " : Uninstall OK" : " : Install OK" ) );
        }
        return 0;
      }
      catch ( Exception e )
      {
        Console.Error.WriteLine( e.Message );
        return 1;
      }
    }

    /// <summary>
    /// Install, then Rollback when it fails, else Commit and the OnCommitted that .NET's Commit raises
    /// </summary>
    /// <returns>インストールの成否</returns>
    private static bool doInstall( Installer inInstaller, IDictionary inState )
    {
      try
      {
        inInstaller.Install( inState );
      }
      catch ( Exception e )
      {
        Console.Error.WriteLine( "Install Error : " + e.Message );
        try { inInstaller.Rollback( inState ); }
        catch ( Exception lRollbackError ) { Console.Error.WriteLine( "Rollback Error : " + lRollbackError.Message ); }
        return false;
      }
      inInstaller.Commit( inState );
      doInvoke( inInstaller, "OnCommitted", inState );
      return true;
    }

    /// <summary>
    /// Raises a protected Installer event method, as .NET's base methods do, and rethrows what it throws
    /// </summary>
    private static void doInvoke( Installer inInstaller, string inMethodName, IDictionary inState )
    {
      try { typeof( Installer ).GetMethod( inMethodName, BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( inInstaller, new object[] { inState } ); }
      catch ( TargetInvocationException e ) { throw e.InnerException; }
    }
  }
}
