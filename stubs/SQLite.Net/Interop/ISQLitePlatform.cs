// Stand-in for SQLite.Net-PCL's SQLite.Net.Interop.ISQLitePlatform: the platform hands out the native API.
namespace SQLite.Net.Interop
{
	public interface ISQLitePlatform
	{
		ISQLiteApi SQLiteApi { get; }
	}
}
