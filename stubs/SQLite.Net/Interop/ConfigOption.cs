// Stand-in for SQLite.Net-PCL's SQLite.Net.Interop.ConfigOption: the threading modes, with SQLite's own values.
namespace SQLite.Net.Interop
{
	public enum ConfigOption
	{
		SingleThread = 1,
		MultiThread = 2,
		Serialized = 3
	}
}
