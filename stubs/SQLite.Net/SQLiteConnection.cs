// Stand-in for SQLite.Net-PCL's SQLite.Net.SQLiteConnection (the package is not served): the work is handed on to
// the served sqlite-net-pcl, whose errors are raised as SQLite.Net.SQLiteException as the core expects.
using System;
using System.Collections;
using System.Collections.Generic;
using SQLite.Net.Interop;

namespace SQLite.Net
{
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		/// <summary>
		/// The platform argument is ignored in this stub: the base connection opens the file with
		/// sqlite-net-pcl's bundled SQLite, whereas SQLite.Net-PCL makes its native calls through
		/// the platform's API.
		/// </summary>
		public SQLiteConnection(ISQLitePlatform platform, string databasePath)
			: base(databasePath)
		{
		}

		static T Run<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (SQLite.SQLiteException ex)
			{
				throw new SQLiteException(ex.Message, ex);
			}
		}

		public new int CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
		{
			return (int)Run(() => base.CreateTable<T>(createFlags));
		}

		public new int Execute(string query, params object[] args)
		{
			return Run(() => base.Execute(query, args));
		}

		public new List<T> Query<T>(string query, params object[] args) where T : new()
		{
			return Run(() => base.Query<T>(query, args));
		}

		public new int Insert(object obj)
		{
			return Run(() => base.Insert(obj));
		}

		public new int InsertAll(IEnumerable objects, bool runInTransaction = true)
		{
			return Run(() => base.InsertAll(objects, runInTransaction));
		}

		public new int Update(object obj, Type objType)
		{
			return Run(() => base.Update(obj, objType));
		}

		public new int Delete(object objectToDelete)
		{
			return Run(() => base.Delete(objectToDelete));
		}

		public new int DeleteAll<T>()
		{
			return Run(() => base.DeleteAll<T>());
		}

		public new SQLiteCommand CreateCommand(string cmdText, params object[] args)
		{
			return new SQLiteCommand(base.CreateCommand(cmdText, args));
		}
	}
}
