/*
 * Checks how EnumMethod looks up the two InstallEnvironments enums by name and by number, and how
 * GetTargetSystem and GetTargetFunction turn an argument into a code. The tests fix three rules:
 * name lookups reject numeric strings, a failed TryParse still overwrites its out value, and only
 * the target system has a default (DependUCS on null or empty).
 */
using System;
using System.Configuration.Install;
using lorrevia.com.Bridge.Install;
using Xunit;
using TargetSystemCode = lorrevia.com.Bridge.Install.InstallEnvironments.TargetSystemCode;
using TargetFunctionCode = lorrevia.com.Bridge.Install.InstallEnvironments.TargetFunctionCode;

namespace BRGCallInstall.Tests
{
  public class InstallEnvironmentsTests
  {
    [Fact]
    public void EnumMethod_MatchesNamesOnly()
    {
      TargetSystemCode lCode;
      Assert.True( EnumMethod.TryParse( "NotDependUCS", out lCode ) );
      Assert.Equal( TargetSystemCode.NotDependUCS, lCode );
      // IsDefine matches case exactly, so the lower-case name is not defined, while the TryParse
      // overload given true on the next line ignores case.
      Assert.False( EnumMethod.IsDefine<TargetSystemCode>( "notdependucs" ) );
      Assert.True( EnumMethod.TryParse( "notdependucs", true, out lCode ) );
      Assert.Equal( TargetSystemCode.NotDependUCS, lCode );

      // A numeric string is not a name, and a failed lookup gives the first value by number.
      Assert.False( EnumMethod.TryParse( "900", true, out lCode ) );
      // lCode held NotDependUCS before this call, so UCS here shows that a failed lookup
      // overwrites the out value rather than leaving it alone.
      Assert.Equal( TargetSystemCode.UCS, lCode );
      // The rejected text is expected in the exception message.
      ArgumentException lError = Assert.Throws<ArgumentException>( () => EnumMethod.Parse<TargetSystemCode>( "Bogus" ) );
      Assert.Contains( "Bogus", lError.Message );
    }

    [Fact]
    public void EnumMethod_MatchesNumbers()
    {
      // Parse_Number accepts the number as a string or as an int; 101, which no member has, must
      // throw.
      Assert.Equal( TargetFunctionCode.RollBack, EnumMethod.Parse_Number<TargetFunctionCode>( "120" ) );
      Assert.Equal( TargetFunctionCode.Uninstall, EnumMethod.Parse_Number<TargetFunctionCode>( 210 ) );
      Assert.Throws<ArgumentException>( () => EnumMethod.Parse_Number<TargetFunctionCode>( 101 ) );

      TargetFunctionCode lCode;
      // A member's name is not a number, so it fails, and the out value becomes Install just as
      // for the unknown 999.
      Assert.False( EnumMethod.TryParse_Number( "RollBack", out lCode ) );
      Assert.Equal( TargetFunctionCode.Install, lCode );
      Assert.False( EnumMethod.TryParse_Number( 999, out lCode ) );
      Assert.Equal( TargetFunctionCode.Install, lCode );
    }

    [Fact]
    public void GetTargetSystem_DefaultsToDependUCSAndRejectsUnknownNames()
    {
      // Null and empty both fall back to DependUCS, "ucs" matches regardless of case, and a
      // numeric string is rejected with its raw text in the message.
      Assert.Equal( TargetSystemCode.DependUCS, InstallEnvironments.GetTargetSystem( null ) );
      Assert.Equal( TargetSystemCode.DependUCS, InstallEnvironments.GetTargetSystem( string.Empty ) );
      Assert.Equal( TargetSystemCode.UCS, InstallEnvironments.GetTargetSystem( "ucs" ) );
      InstallException lError = Assert.Throws<InstallException>( () => InstallEnvironments.GetTargetSystem( "100" ) );
      Assert.Equal( "Target System Error : 100", lError.Message );
    }

    [Fact]
    public void GetTargetFunction_HasNoDefault()
    {
      // "Commit" is rejected as a function name, and the empty string throws instead of falling
      // back as the system does.
      Assert.Equal( TargetFunctionCode.BeforeUninstall, InstallEnvironments.GetTargetFunction( "beforeuninstall" ) );
      Assert.Throws<InstallException>( () => InstallEnvironments.GetTargetFunction( string.Empty ) );
      InstallException lError = Assert.Throws<InstallException>( () => InstallEnvironments.GetTargetFunction( "Commit" ) );
      Assert.Equal( "Target Function Error : Commit", lError.Message );
    }
  }
}
