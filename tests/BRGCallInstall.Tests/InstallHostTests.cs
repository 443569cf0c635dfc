/*
 * Runs InstallHost.exe as its own process on BRGCallInstall.exe and checks which calls reach
 * BRGInstaller and UCSServiceControl by reading the logs those programs append, one line per call,
 * in their own folders. xunit builds a new instance for each test, so the constructor clears both
 * logs before every test. BRGINSTALLER_FAIL, set per process, picks the function for which
 * BRGInstaller exits with 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using lorrevia.com.Bridge.Install;
using Xunit;

namespace BRGCallInstall.Tests
{
  /// <summary>
  /// Installer1's jobs, run by the example host against the stand-ins in the test's output folder.
  /// The tests of this class share the stand-ins' logs, so xunit runs them one after another.
  /// </summary>
  public class InstallHostTests
  {
    /// <summary>
    /// The output folder holds InstallHost.exe, BRGCallInstall.exe and BRGInstaller, and
    /// UCSServiceControl sits in a subfolder of the same name.
    /// </summary>
    private readonly string m_Folder = AppDomain.CurrentDomain.BaseDirectory;
    private readonly string m_BRGInstallerLog;
    private readonly string m_UCSServiceControlLog;

    public InstallHostTests()
    {
      m_BRGInstallerLog = Path.Combine( m_Folder, "BRGInstaller.log" );
      m_UCSServiceControlLog = Path.Combine( m_Folder, "UCSServiceControl", "UCSServiceControl.log" );
      // File.Delete does nothing when the file is missing, so a first run needs no check.
      File.Delete( m_BRGInstallerLog );
      File.Delete( m_UCSServiceControlLog );
    }

    /// <summary>
    /// Runs InstallHost.exe on BRGCallInstall.exe, BRGInstaller failing in inFailFunction when given
    /// </summary>
    private ProcessRedirect doRunHost( string inArguments, string inFailFunction = "" )
    {
      ProcessRedirect lProcess = new ProcessRedirect();
      lProcess.StartInfo.FileName = Path.Combine( m_Folder, "InstallHost.exe" );
      // The quotes keep a folder path with spaces as one argument; being last and not starting
      // with "/", it is what InstallHost loads.
      lProcess.StartInfo.Arguments = inArguments + " \"" + Path.Combine( m_Folder, "BRGCallInstall.exe" ) + "\"";
      // The default empty value matches no function name, so BRGInstaller succeeds; setting it
      // also replaces any value inherited from the test runner.
      lProcess.StartInfo.EnvironmentVariables[ "BRGINSTALLER_FAIL" ] = inFailFunction;
      lProcess.Start();
      return lProcess;
    }

    /// <summary>
    /// Waits, with a bound, for the log of UCSServiceControl, which Installer1 does not wait on
    /// </summary>
    private string[] doWaitUCSServiceControlLog()
    {
      Stopwatch lWatch = Stopwatch.StartNew();
      while ( ! File.Exists( m_UCSServiceControlLog ) && lWatch.Elapsed.TotalSeconds < 20 ) Thread.Sleep( 100 );
      // The extra half second lets a late second call reach the log, so the assertion would see
      // it; a log that never appears gives an empty array and a plain assertion failure.
      Thread.Sleep( 500 );
      return File.Exists( m_UCSServiceControlLog ) ? File.ReadAllLines( m_UCSServiceControlLog ) : new string[ 0 ];
    }

    [Fact]
    public void Install_WithoutTarget_CallsDependUCSInstallOnly()
    {
      // With no /target the system is DependUCS, and only Install reaches BRGInstaller.
      ProcessRedirect lProcess = doRunHost( string.Empty );
      Assert.Equal( 0, lProcess.ExitCode );
      Assert.Equal( new[] { "/s DependUCS /f Install" }, File.ReadAllLines( m_BRGInstallerLog ) );
      Assert.False( File.Exists( m_UCSServiceControlLog ) );
    }

    [Fact]
    public void Install_Failing_RollsBackAndReportsTheError()
    {
      // Once Install fails, InstallHost calls Rollback, which must call BRGInstaller with
      // RollBack; the host exits with 1 and its error output carries BRGInstaller's message.
      ProcessRedirect lProcess = doRunHost( "/target=NotDependUCS", "Install" );
      Assert.Equal( 1, lProcess.ExitCode );
      Assert.Equal( new[] { "/s NotDependUCS /f Install", "/s NotDependUCS /f RollBack" }, File.ReadAllLines( m_BRGInstallerLog ) );
      Assert.Contains( "BRGInstaller failed : system NotDependUCS, function Install", lProcess.StandardErrorMessage );
    }

    [Fact]
    public void Commit_StartsUCSServiceControlOnlyForUCSSmartInstall()
    {
      // The logs are cleared only once, so after all three runs exactly one UCSServiceControl call
      // may be logged; in the third run the quotes pass " 1 " with its spaces, as InstallHost
      // keeps values as typed.
      Assert.Equal( 0, doRunHost( "/target=UCS /smart=true" ).ExitCode );
      Assert.Equal( 0, doRunHost( "/target=DependUCS /smart=1" ).ExitCode );
      Assert.Equal( 0, doRunHost( "/target=ucs \"/smart= 1 \"" ).ExitCode );
      Assert.Equal( new[] { "-runmode install" }, doWaitUCSServiceControlLog() );
    }

    [Fact]
    public void Uninstall_CallsBeforeUninstallThenUninstall()
    {
      // /u makes InstallHost call OnBeforeUninstall and then Uninstall, expected in that order as
      // two BRGInstaller calls, and uninstalling must not start UCSServiceControl.
      Assert.Equal( 0, doRunHost( "/u /target=UCS" ).ExitCode );
      Assert.Equal( new[] { "/s UCS /f BeforeUninstall", "/s UCS /f Uninstall" }, File.ReadAllLines( m_BRGInstallerLog ) );
      Assert.False( File.Exists( m_UCSServiceControlLog ) );
    }
  }
}
