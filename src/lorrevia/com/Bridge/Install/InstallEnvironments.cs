/*
 * Maps installer parameter strings onto code enums and runs the external BRGInstaller program for
 * one target system and phase. EnumMethod offers generic lookups by member name or by number. On
 * failure they return false with the first member in Enum.GetValues order rather than
 * default(TEnum), and their Parse forms throw ArgumentException instead. InstallEnvironments
 * resolves target and function strings by name, ignoring case. CallProcess starts BRGInstaller.exe
 * from this assembly's folder through ProcessRedirect and turns a non-zero exit code into an
 * InstallException.
 */
using System;
using System.Configuration.Install;
using System.Reflection;
using System.IO;

namespace lorrevia.com.Bridge.Install
{
	public class EnumMethod
	{
		//----------------------------------------------
		// メソッド
		//----------------------------------------------
#region " メソッド "
		private static TEnum[] doGetTEnums<TEnum>() { return (TEnum[])Enum.GetValues( typeof( TEnum ) ); }

		private static TEnum doGetDefaultEnum<TEnum>( TEnum[] inTEnums )
		{
			// An enum with no members falls back to the value 0 cast to TEnum.
			if ( 0 == inTEnums.Length ) return (TEnum)Enum.ToObject( typeof( TEnum ), 0 );
			return inTEnums[ 0 ];
		}
		private static TEnum doGetDefaultEnum<TEnum>() { return doGetDefaultEnum<TEnum>( doGetTEnums<TEnum>() ); }
#endregion " メソッド "

		public static bool IsDefine<TEnum>( string inEnumName ) { return IsDefine<TEnum>( inEnumName, false ); }
		public static bool IsDefine<TEnum>( string inEnumName, bool inIgnoreCase )
		{
			TEnum outTEnum;
			return TryParse<TEnum>( inEnumName, inIgnoreCase, out outTEnum );
		}
		public static TEnum Parse<TEnum>( string inEnumName ) { return Parse<TEnum>( inEnumName, false ); }
		public static TEnum Parse<TEnum>( string inEnumName, bool inIgnoreCase )
		{
			TEnum outTEnum;
      if ( ! TryParse<TEnum>( inEnumName, inIgnoreCase, out outTEnum ) ) throw new ArgumentException( "Not Find the Request Value : " + inEnumName );
			return outTEnum;
		}

		public static bool TryParse<TEnum>( string inEnumName, out TEnum outTEnum ) { return TryParse<TEnum>( inEnumName, false, out outTEnum ); }
		public static bool TryParse<TEnum>( string inEnumName, bool inIgnoreCase, out TEnum outTEnum )
		{
			#region [ " Enum Value 取得 "]
			TEnum[] lTEnums = doGetTEnums<TEnum>();
			#endregion

			#region [ " 定義しているかのチェック "]
			// Matches whole member names only. Numeric text such as "100", surrounding spaces or
			// comma-joined flags never match, and a null name compares unequal to every member.
			foreach ( TEnum lTEnum in lTEnums )
			{
				string lEnumString = Enum.GetName( typeof( TEnum ), lTEnum );
        if ( 0 == string.Compare( inEnumName, lEnumString, inIgnoreCase ) )
				{
					outTEnum = lTEnum;
					return true;
				}
			}
			// The out value here is the first member, not default(TEnum): "xyz" for
			// TargetSystemCode returns false with UCS.
			outTEnum = doGetDefaultEnum<TEnum>( lTEnums );
			return false;
			#endregion
		}

		public static bool IsDefine_Number<TEnum>( string inEnumValueString )
		{
			TEnum outTEnum;
			return TryParse_Number<TEnum>( inEnumValueString, out outTEnum );
		}
		public static bool IsDefine_Number<TEnum>( int inEnumValueInt )
		{
			TEnum outTEnum;
			return TryParse_Number<TEnum>( inEnumValueInt, out outTEnum );
		}

		public static TEnum Parse_Number<TEnum>( string inEnumValueString )
		{
			TEnum outTEnum;
			if ( ! TryParse_Number<TEnum>( inEnumValueString, out outTEnum ) ) throw new ArgumentException( "Not Find the Request Value : " + inEnumValueString );
			return outTEnum;
		}
		public static TEnum Parse_Number<TEnum>( int inEnumValueInt )
		{
			TEnum outTEnum;
			if ( ! TryParse_Number<TEnum>( inEnumValueInt, out outTEnum ) ) throw new ArgumentException( "Not Find the Request Value : " + inEnumValueInt.ToString() );
			return outTEnum;
		}

		public static bool TryParse_Number<TEnum>( string inEnumValueString, out TEnum outTEnum )
		{
			int lEnumValueInt;
      // Whatever int.TryParse accepts is read, so " 910 " and "+910" both become 910. Other text,
      // null included, yields false with the first member.
      if ( ! int.TryParse( inEnumValueString, out lEnumValueInt ) )
			{
				outTEnum = doGetDefaultEnum<TEnum>();
				return false;
			}
			return TryParse_Number<TEnum>( lEnumValueInt, out outTEnum );
		}
		public static bool TryParse_Number<TEnum>( int inEnumValueInt, out TEnum outTEnum )
		{
			// Enum.IsDefined receives an int, so the enum's underlying type must be int or it
			// throws. For TargetSystemCode, 101 returns false with UCS, while 910 gives
			// NotDependUCS.
			if ( ! Enum.IsDefined( typeof( TEnum ), inEnumValueInt ) )
			{
				outTEnum = doGetDefaultEnum<TEnum>();
				return false;
			}
			outTEnum = (TEnum)Enum.ToObject( typeof( TEnum ), inEnumValueInt );
			return true;
		}
	}

  /// <summary>
  /// BRGインストール環境のユーティリティクラス
  /// </summary>
  public class InstallEnvironments
  {
    /// <summary>
    /// ターゲットシステムコード定義
    /// </summary>
    public enum TargetSystemCode
    {
      UCS = 100,
      DependUCS = 900,
      NotDependUCS = 910
    }

    /// <summary>
    /// ターゲットファンクションコード定義
    /// </summary>
    public enum TargetFunctionCode
    {
      Install = 100,
      RollBack = 120,
      BeforeUninstall = 200,
      Uninstall = 210
    }

    /// <summary>
    /// ターゲットシステムコード取得
    /// </summary>
    /// <param name="inTargetSystemString">ターゲットシステム文字列</param>
    /// <returns>ターゲットシステムコード</returns>
		public static TargetSystemCode GetTargetSystem( string inTargetSystemString )
    {
		  // An absent target defaults to DependUCS, not to the lookup fallback, which would be
		  // UCS.
		  if ( string.IsNullOrEmpty( inTargetSystemString ) ) return TargetSystemCode.DependUCS;
		  TargetSystemCode outTargetSystemCode;
      // An unknown name is an error rather than a silent default.
      if ( ! EnumMethod.TryParse<TargetSystemCode>( inTargetSystemString, true, out outTargetSystemCode ) ) throw new InstallException( "Target System Error : " + inTargetSystemString );
      return outTargetSystemCode;
    }

    /// <summary>
    /// ターゲットファンクションコード取得
    /// </summary>
    /// <param name="inTargetFunctionString">ターゲットファンクション文字列</param>
    /// <returns>ターゲットファンクションコード</returns>
    public static TargetFunctionCode GetTargetFunction( string inTargetFunctionString )
    {
      // Unlike the target, an empty function string is an error.
      if ( string.IsNullOrEmpty( inTargetFunctionString ) ) throw new InstallException( "Target Function Empty Error" );
      TargetFunctionCode outTargetFunctionCode;
      if ( ! EnumMethod.TryParse<TargetFunctionCode>( inTargetFunctionString, true, out outTargetFunctionCode ) ) throw new InstallException( "Target Function Error : " + inTargetFunctionString );
      return outTargetFunctionCode;
    }

    /// <summary>
    /// プロセスコール	
    /// </summary>
    /// <param name="inTargetSystem">ターゲットシステム</param>
    /// <param name="inTargetFunction">ターゲットファンクション</param>
    public static void CallProcess( TargetSystemCode inTargetSystem, TargetFunctionCode inTargetFunction )
    {
      string lExeName = string.Empty;
      string lArguments = string.Empty;
      try
      {
        // プロセスコール
        lExeName = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), "BRGInstaller.exe" );
        // Enum names, not numbers, are passed: UCS with Uninstall gives "/s UCS /f Uninstall".
        lArguments = "/s " + inTargetSystem.ToString() + " /f " + inTargetFunction.ToString();

        // Only standard error is captured; standard output is not redirected.
        using ( ProcessRedirect lProcess = new ProcessRedirect( false, true ) )
        {
          lProcess.StartInfo.FileName = lExeName;
          lProcess.StartInfo.Arguments = lArguments;

          // ProcessRedirect.Start drains standard error and waits for exit before returning, which
          // is why ExitCode can be read next.
          lProcess.Start();
          // A non-zero exit fails the phase with the program's standard error text as the message,
          // which may be empty.
          if ( 0 != lProcess.ExitCode ) throw new InstallException( lProcess.StandardErrorMessage );
        }
      }
      catch ( InstallException ){ throw; }
      catch ( Exception e )
      {
        // The InstallException above passes through the preceding catch unchanged. Other failures,
        // such as the executable not being found, are wrapped with their full text.
        throw new InstallException( e.ToString() );
      }
    }
  }
}
