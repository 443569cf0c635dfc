/*
 * Starts /bin/sh scripts through ProcessRedirect and checks what it keeps: the exit code, each
 * redirected stream as lines and as one text, and empty results for a stream left unredirected.
 * The shell path means these tests need a Unix-like system.
 */
using System;
using lorrevia.com.Bridge.Install;
using Xunit;

namespace BRGCallInstall.Tests
{
  public class ProcessRedirectTests
  {
    /// <summary>
    /// Runs a shell script through ProcessRedirect
    /// </summary>
    private static ProcessRedirect doStart( string inScript, bool inRedirectStandardOutput, bool inRedirectStandardError )
    {
      ProcessRedirect lProcess = new ProcessRedirect( inRedirectStandardOutput, inRedirectStandardError );
      lProcess.StartInfo.FileName = "/bin/sh";
      // The script is wrapped in double quotes for sh -c, so scripts here must use single quotes
      // only.
      lProcess.StartInfo.Arguments = "-c \"" + inScript + "\"";
      Assert.True( lProcess.Start() );
      return lProcess;
    }

    [Fact]
    public void Start_KeepsBothStreamsAndExitCode()
    {
      // Output and error are interleaved, yet each stream keeps only its own lines in order, and
      // each Message is those lines, each followed by Environment.NewLine.
      ProcessRedirect lProcess = doStart( "echo out1; echo err1 >&2; echo out2; exit 3", true, true );
      Assert.Equal( 3, lProcess.ExitCode );
      Assert.Equal( new[] { "out1", "out2" }, lProcess.StandardOutputStrings );
      Assert.Equal( "out1" + Environment.NewLine + "out2" + Environment.NewLine, lProcess.StandardOutputMessage );
      Assert.Equal( new[] { "err1" }, lProcess.StandardErrorStrings );
      Assert.Equal( "err1" + Environment.NewLine, lProcess.StandardErrorMessage );
    }

    [Fact]
    public void Start_KeepsOnlyTheRedirectedStream()
    {
      ProcessRedirect lProcess = doStart( "echo out; echo err >&2", false, true );
      // A stream that is not redirected is expected as an empty array or empty string, not null.
      Assert.Empty( lProcess.StandardOutputStrings );
      Assert.Equal( new[] { "err" }, lProcess.StandardErrorStrings );

      lProcess = doStart( "echo out; echo err >&2", true, false );
      Assert.Equal( "out" + Environment.NewLine, lProcess.StandardOutputMessage );
      Assert.Equal( string.Empty, lProcess.StandardErrorMessage );
    }

    [Fact]
    public void Start_KeepsLeadingAndInnerBlankLinesAndDropsTrailingOnes()
    {
      // printf writes seven newlines, which make lines "", "", "a", "", "b", "", ""; the two
      // trailing blanks are dropped, leaving five.
      ProcessRedirect lProcess = doStart( "printf '\\n\\na\\n\\nb\\n\\n\\n'", true, false );
      Assert.Equal( new[] { "", "", "a", "", "b" }, lProcess.StandardOutputStrings );
    }
  }
}
