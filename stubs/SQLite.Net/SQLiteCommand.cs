// Stand-in for SQLite.Net-PCL's SQLite.Net.SQLiteCommand: runs the served sqlite-net-pcl command it wraps.
namespace SQLite.Net
{
	public class SQLiteCommand
	{
		readonly SQLite.SQLiteCommand _command;

		internal SQLiteCommand(SQLite.SQLiteCommand command)
		{
			_command = command;
		}

		public int ExecuteNonQuery()
		{
			try
			{
				return _command.ExecuteNonQuery();
			}
			catch (SQLite.SQLiteException ex)
			{
				throw new SQLiteException(ex.Message, ex);
			}
		}
	}
}
