/*
 * A Process subclass that runs a program to completion and keeps what it wrote to standard output
 * and standard error, each optionally. The constructors choose which streams are captured, both by
 * default. Start resets earlier results, starts the process, drains the chosen streams, waits for
 * exit, then splits each captured text into lines and a rejoined message. Start hides rather than
 * overrides Process.Start, so capture happens only when it is called through a ProcessRedirect
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace lorrevia.com.Bridge.Install
{
  /// <summary>
  /// 標準出力、標準エラーを読み込む事ができるようにしたProcess
  /// </summary>
  public class ProcessRedirect : Process
  {
    /// <summary>
    /// 標準出力を読み込む事が可能か
    /// </summary>
    public bool RedirectStandardOutput { get; private set; }
    /// <summary>
    /// 標準出力メッセージ
    /// </summary>
    public string StandardOutputMessage { get; private set; }
    /// <summary>
    /// 標準出力メッセージ
    /// </summary>
    public string[] StandardOutputStrings { get; private set; }
    /// <summary>
    /// 標準出力
    /// </summary>
    private string m_StandardOutput;

    /// <summary>
    /// 標準エラーを読み込む事が可能か
    /// </summary>
    public bool RedirectStandardError { get; private set; }
    /// <summary>
    /// 標準エラーメッセージ
    /// </summary>
    public string StandardErrorMessage { get; private set; }
    /// <summary>
    /// 標準エラーメッセージ
    /// </summary>
    public string[] StandardErrorStrings { get; private set; }
    /// <summary>
    /// 標準エラー
    /// </summary>
    private string m_StandardError;

    /// <summary>
    /// コンストラクター
    /// </summary>
    public ProcessRedirect()
    {
      RedirectStandardOutput = true;
      RedirectStandardError = true;
    }
    /// <summary>
    /// コンストラクター
    /// </summary>
    public ProcessRedirect( bool inRedirectStandardOutput, bool inRedirectStandardError )
    {
      RedirectStandardOutput = inRedirectStandardOutput;
      RedirectStandardError = inRedirectStandardError;
    }

    /// <summary>
    /// プロセス実行
    /// </summary>
    /// <returns>実行の成否</returns>
    public new bool Start()
    {
      #region [ " パラメータ全初期化 "]
      #region [ " 標準出力のパラメータ初期化 "]
      // Results are cleared on every call, so a stream that is not redirected reads afterwards as
      // empty text and an empty array.
      StandardOutputMessage = string.Empty;
      StandardOutputStrings = new string[ 0 ];
      m_StandardOutput = null;
      #endregion

      #region [ " 標準エラーのパラメータ初期化 "]
      StandardErrorMessage = string.Empty;
      StandardErrorStrings = new string[ 0 ];
      m_StandardError = null;
      #endregion
      #endregion

      #region [ " プロセス開始実行 "]
      // Redirection needs UseShellExecute false, so these settings overwrite whatever the caller
      // put on StartInfo.
      StartInfo.UseShellExecute = false; // シェルの使用方法
      StartInfo.CreateNoWindow = true; // ウィンドウ表示しない
      StartInfo.RedirectStandardOutput = RedirectStandardOutput; // 標準出力リダイレクトするか
      StartInfo.RedirectStandardError = RedirectStandardError; // 標準エラーリダイレクトするか
      bool lResult = base.Start();
      #endregion

      #region [ " 標準出力、標準エラーへの出力 "]
      if ( RedirectStandardOutput )
      {
        if ( RedirectStandardError ) // 両方
        {
          // With both streams redirected, standard error is read on a second thread while this
          // thread reads standard output. Reading them one after the other could block for good if
          // the child fills the unread pipe while its other stream is not being drained.
          Thread lThread = new Thread( new ParameterizedThreadStart( this.doRedirectStandardError ) );
          lThread.Start( StandardError );

          m_StandardOutput = StandardOutput.ReadToEnd();

          // Join ensures m_StandardError is fully assigned before it is used below.
          lThread.Join();
        }
        else m_StandardOutput = StandardOutput.ReadToEnd(); // 標準出力だけ
      }
      else // 標準出力なし
      {
        if ( RedirectStandardError ) m_StandardError = StandardError.ReadToEnd(); // 標準エラーだけ
      }

      // Reached only after the redirected streams hit end of file, so the exit code is available
      // once Start returns.
      WaitForExit();
      #endregion

      #region [ " 標準出力、標準エラー文字列の設定 "]
      // The null checks skip streams that were not read, leaving the empty values set at the top.
      if ( RedirectStandardOutput && null != m_StandardOutput )
      {
        StandardOutputStrings = doConver2Strings( m_StandardOutput );
        StandardOutputMessage = doConver2String( StandardOutputStrings );
      }
      if ( RedirectStandardError && null != m_StandardError )
      {
        StandardErrorStrings = doConver2Strings( m_StandardError );
        StandardErrorMessage = doConver2String( StandardErrorStrings );
      }
      #endregion
      return lResult;
    }
    /// <summary>
    /// 標準出力を取得するハンドラ
    /// </summary>
    /// <param name="inStreamReader">StreamReader</param>
    private void doRedirectStandardOutput( object inStreamReader ) { m_StandardOutput = ( (StreamReader)inStreamReader ).ReadToEnd(); }
    /// <summary>
    /// 標準エラーを取得するハンドラ
    /// </summary>
    /// <param name="inStreamReader">StreamReader</param>
    private void doRedirectStandardError( object inStreamReader ) { m_StandardError = ( (StreamReader)inStreamReader ).ReadToEnd(); }

    /// <summary>
    /// バッファされたデータの文字列を改行で分割し、文字列配列化
    /// </summary>
    /// <param name="inString">バッファされたデータの文字列</param>
    /// <returns>改行で区切られた文字列配列</returns>
    private static string[] doConver2Strings( string inString )
    {
      if ( 0 == inString.Length ) return new string[ 0 ];
      // Environment.NewLine pairs and any lone "\r" both become "\n" before splitting.
      string lString = inString.Replace( Environment.NewLine, "\n" );
      lString = lString.Replace( "\r", "\n" );
      List<string> lList = new List<string>();
      List<string> lListAdd = new List<string>();
      StringBuilder lSB = new StringBuilder();

      // Blank lines wait in lListAdd and are added only when a later non-blank line arrives.
      // Leading and inner blanks are kept and trailing ones dropped: "\n\nA\n\nB\n\n" gives ["",
      // "", "A", "", "B"].
      for ( int i = 0; i < lString.Length; i++ )
      {
        if ( "\n" == lString.Substring( i, 1 ) )
        {
          if ( 0 == lSB.Length ) lListAdd.Add( string.Empty );
          else
          {
            lList.AddRange( lListAdd );
            lList.Add( lSB.ToString() );
            lSB.Clear();
            lListAdd.Clear();
          }
        }
        else lSB.Append( lString.Substring( i, 1 ) );
      }
      // The last line has no line end after it, so it is added here; "A\nB" gives ["A", "B"].
      if ( 0 != lSB.Length )
      {
        lList.AddRange( lListAdd );
        lList.Add( lSB.ToString() );
      }
      return lList.ToArray();
    }

    /// <summary>
    /// 文字列配列を文字列化
    /// </summary>
    /// <param name="inStandardStrings">文字列配列</param>
    /// <returns>文字列</returns>
    private static string doConver2String( string[] inStandardStrings )
    {
      // Every line, the last included, is followed by Environment.NewLine, so ["A", "B"] becomes
      // "A" + NewLine + "B" + NewLine.
      if ( 0 == inStandardStrings.Length ) return string.Empty;
      StringBuilder lSB = new StringBuilder();
      foreach ( string lString in inStandardStrings ) lSB.Append( lString + Environment.NewLine );
      return lSB.ToString();
    }
  }
}
