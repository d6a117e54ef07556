// Stand-in for SQLite.Net-PCL's SQLite.Net.Interop.ISQLiteApi: the process-wide settings of SQLite.
namespace SQLite.Net.Interop
{
	public interface ISQLiteApi
	{
		SQLite3.Result Config(ConfigOption option);
	}
}
