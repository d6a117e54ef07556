// Stand-in for Mono.Android's Android.Content.ContentResolver and ContentValues: the rows the app inserts into and
// deletes from a content provider (the SMS inbox) are kept per URI on the device, for the run.
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
	public class ContentResolver : Java.Lang.Object
	{
		static readonly Dictionary<string, List<ContentValues>> tables = new Dictionary<string, List<ContentValues>>();

		public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
		{
			lock (tables)
			{
				if (!tables.TryGetValue(url.ToString(), out var rows))
					tables[url.ToString()] = rows = new List<ContentValues>();
				rows.Add(values);
				return Android.Net.Uri.Parse(url + "/" + rows.Count);
			}
		}

		/// <summary>Deletes the rows matching "column = ?" (or every row when where is null).</summary>
		public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
		{
			lock (tables)
			{
				if (!tables.TryGetValue(url.ToString(), out var rows))
					return 0;
				var column = where?.Split('=')[0].Trim();
				return rows.RemoveAll(row => column == null || row.Get(column) == selectionArgs[0]);
			}
		}
	}

	public sealed class ContentValues : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void Put(string key, string value) => values[key] = value;
		public void Put(string key, int value) => values[key] = value;
		public void Put(string key, long value) => values[key] = value;
		public void Put(string key, bool value) => values[key] = value;

		internal string Get(string key) => values.TryGetValue(key, out var value) ? value?.ToString() : null;

		public override string ToString() => string.Join(" ", values.Select(pair => pair.Key + "=" + pair.Value));
	}
}
