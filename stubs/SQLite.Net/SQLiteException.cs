// Stand-in for SQLite.Net-PCL's SQLite.Net.SQLiteException: raised for every error of the served sqlite-net-pcl.
using System;

namespace SQLite.Net
{
	public class SQLiteException : Exception
	{
		public SQLiteException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
