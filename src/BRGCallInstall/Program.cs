namespace BRGCallInstall
{
  /// <summary>
  /// This does nothing; the install work lives in Installer1, which setup tools find through its
  /// RunInstaller attribute.
  /// </summary>
  class Program
  {
    /// <summary>
    /// アプリケーションのメイン エントリ ポイントです。
    /// </summary>
    static void Main( string[] args )
    {
    }
  }
}
