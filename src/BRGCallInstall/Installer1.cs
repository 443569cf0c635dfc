/*
 * Custom installer actions that hand each setup phase to an external BRGInstaller program through
 * InstallEnvironments. Install, Rollback, OnBeforeUninstall and Uninstall each run the base step
 * first and then call doCall. doCall reads the "target" context parameter and passes it, with the
 * phase code, to InstallEnvironments.CallProcess. After commit, and only for the UCS target with
 * the "smart" parameter set to 1, UCSServiceControl.exe is also launched. Failures surface as
 * InstallException.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using lorrevia.com.Bridge.Install;

namespace BRGCallInstall
{
  /// <summary>
  /// Installer1 の概要の説明です
  /// </summary>
  [RunInstaller( true )]
  public class Installer1 : System.Configuration.Install.Installer
  {
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// The constructor only runs the designer's InitializeComponent, which is empty, so components
    /// stays null and Dispose has nothing of its own to release.
    /// </summary>
    public Installer1()
		{
			// この呼び出しはデザイナ用です。
			InitializeComponent();
		}

    /// <summary>
    /// BRGコール
    /// </summary>
    /// <param name="inTargetFunction">ターゲットファンクション</param>
    void doCall( InstallEnvironments.TargetFunctionCode inTargetFunction )
    {
      // An empty or missing "target" gives DependUCS. Any other text must name a TargetSystemCode,
      // ignoring case, or an InstallException stops the phase.
      InstallEnvironments.TargetSystemCode lTargetSystem = InstallEnvironments.GetTargetSystem( Context.Parameters[ "target" ] );
      // Runs BRGInstaller.exe to completion. For example, target "ucs" in Install becomes the
      // arguments "/s UCS /f Install".
      InstallEnvironments.CallProcess( lTargetSystem, inTargetFunction );
    }

    /// <summary>
    /// Installでもロールバックでも両方に
    /// <c>[RunInstaller(true)]</c>属性が必要だとのこと
    /// </summary>
    /// <param name="stateSaver"></param>
    public override void Install( IDictionary stateSaver )
		{
      base.Install( stateSaver );
      // Runs after the base install, so the external program starts only once the framework's own
      // install step has returned without error.
      doCall( InstallEnvironments.TargetFunctionCode.Install );
		}

    protected override void OnCommitted( IDictionary savedState )
    {
      base.OnCommitted( savedState );
      InstallEnvironments.TargetSystemCode lTargetSystem = InstallEnvironments.GetTargetSystem( Context.Parameters[ "target" ] ); // ターゲットシステムを取得
      // Names match ignoring case, so "ucs" also passes here.
      if ( InstallEnvironments.TargetSystemCode.UCS != lTargetSystem ) return; // ターゲットシステムがUCSでなければ、以降の処理は何もしない

      if ( ! doGetSmartInstall_UCS() ) return; // スマートインストール指定でなければ、以降の処理は何もしない

      // 指定がスマートインストール指定ならUCSサービス制御ツールの起動を行う
      doCallUCSServiceControl();
    }

    /// <summary>
    /// スマートインストールフラグ取得
    /// </summary>
    /// <returns>スマートインストールフラグ</returns>
    private bool doGetSmartInstall_UCS()
    {
      string lSmartFlg = Context.Parameters[ "smart" ];
      if ( string.IsNullOrEmpty( lSmartFlg ) ) return false;
      lSmartFlg = lSmartFlg.Trim();
      // After trimming, only the exact text "1" counts: " 1 " gives true, while "true", "yes" or
      // "01" give false.
      if ( "1" == lSmartFlg ) return true;
      return false;
    }
    /// <summary>
    /// UCSサービス制御ツールのコール
    /// </summary>
    private static void doCallUCSServiceControl()
    {
      // The tool is looked for in a UCSServiceControl subfolder beside this assembly.
      string lExeName = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), "UCSServiceControl", "UCSServiceControl.exe" );
      string lArguments = "-runmode install";

      try
      {
        ProcessStartInfo lPsInfo = new ProcessStartInfo( lExeName, lArguments );
        lPsInfo.CreateNoWindow = true;
        lPsInfo.UseShellExecute = false;

        // The process is started and its handle disposed at once without waiting. Its exit code is
        // never checked; only a failure to start it is reported.
        using ( Process.Start( lPsInfo ) ) { }
      }
      catch ( Exception e )
      {
        // Wraps start errors, such as a missing executable, together with the command line that
        // could not be run.
        throw new InstallException( "Process Call Error : " + lExeName + " " + lArguments + Environment.NewLine + e.ToString() );
      }
    }

    /// <summary>
    /// ロールバック処理
    /// </summary>
    /// <param name="savedState"></param>
    public override void Rollback( IDictionary savedState )
    {
      base.Rollback( savedState );
      // The enum name is what reaches BRGInstaller, so this sends "/f RollBack".
      doCall( InstallEnvironments.TargetFunctionCode.RollBack );
    }

    /// <summary>
    /// アンインストール前処理
    /// </summary>
    /// <param name="savedState"></param>
    protected override void OnBeforeUninstall( IDictionary savedState )
    {
      base.OnBeforeUninstall( savedState );
      doCall( InstallEnvironments.TargetFunctionCode.BeforeUninstall );
    }

    /// <summary>
    /// アンインストールメソッド
    /// </summary>
    /// <param name="savedState"></param>
    public override void Uninstall( IDictionary savedState )
    {
      base.Uninstall( savedState );
      doCall( InstallEnvironments.TargetFunctionCode.Uninstall );
    }
    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

  }
}
