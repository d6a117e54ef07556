// Stand-in for SQLite.Net-PCL's SQLite.Net.Platform.XamarinAndroid platforms: the served sqlite-net-pcl's bundled
// SQLite, configured through SQLitePCLRaw.
using System.Runtime.CompilerServices;
using SQLite.Net.Interop;

namespace SQLite.Net.Platform.XamarinAndroid
{
	public class SQLitePlatformAndroid : ISQLitePlatform, ISQLiteApi
	{
		public ISQLiteApi SQLiteApi
		{
			get { return this; }
		}

		public SQLite3.Result Config(ConfigOption option)
		{
			// sqlite-net-pcl loads the native library when its connection class is first touched.
			RuntimeHelpers.RunClassConstructor(typeof(SQLite.SQLiteConnection).TypeHandle);
			return (SQLite3.Result)SQLitePCL.raw.sqlite3_config((int)option);
		}
	}

	public class SQLitePlatformAndroidN : SQLitePlatformAndroid
	{
	}
}
