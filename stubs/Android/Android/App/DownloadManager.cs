// Stand-in for Mono.Android's Android.App.DownloadManager: each enqueued request is really downloaded over HTTP to
// the file it names; a query gives its status and byte counts, and DOWNLOAD_COMPLETE is broadcast when it ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using AndroidDevice;

namespace Android.App
{
	public class DownloadManager : Java.Lang.Object
	{
		public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
		public const string ExtraDownloadId = "extra_download_id";
		static readonly string[] columns = { "_id", "status", "reason", "total_size", "bytes_so_far", "local_uri", "uri", "title" };
		static readonly HttpClient http = new HttpClient();
		static readonly Dictionary<long, Download> downloads = new Dictionary<long, Download>();
		static long lastId;

		sealed class Download
		{
			internal long Id;
			internal Request Request;
			internal DownloadStatus Status = DownloadStatus.Pending;
			internal int Reason;
			internal long Total = -1;
			internal long SoFar;
			internal string LocalPath;

			internal object[] Row() => new object[] { Id, (int)Status, Reason, Total, SoFar, LocalPath == null ? null : new Uri(LocalPath).AbsoluteUri, Request.Uri.ToString(), Request.Title };
		}

		/// <summary>Starts the download at once; the id identifies it in queries and in the completion broadcast.</summary>
		public long Enqueue(Request request)
		{
			var download = new Download { Id = Interlocked.Increment(ref lastId), Request = request };
			lock (downloads)
				downloads[download.Id] = download;
			Device.DownloadStarted();
			var session = Device.Ui;
			Task.Run(() => Run(download, session));
			return download.Id;
		}

		static async Task Run(Download download, AndroidDevice.UiThread session)
		{
			try
			{
				var target = download.Request.Destination ?? Path.Combine(Device.Settings.DataFolder, "Downloads", Path.GetFileName(download.Request.Uri.Path));
				var folder = Path.GetDirectoryName(target);
				Directory.CreateDirectory(folder);
				// Android never overwrites: an existing file gives the new one a numbered name (name-1.ext).
				var name = Path.GetFileName(target);
				var stem = name.Split('.')[0];
				for (int n = 1; File.Exists(target); n++)
					target = Path.Combine(folder, stem + "-" + n + name.Substring(stem.Length));
				using (var response = await http.GetAsync(download.Request.Uri.ToString(), HttpCompletionOption.ResponseHeadersRead))
				{
					if (!response.IsSuccessStatusCode)
					{
						download.Reason = (int)response.StatusCode;
						download.Status = DownloadStatus.Failed;
						return;
					}
					download.Total = response.Content.Headers.ContentLength ?? -1;
					download.Status = DownloadStatus.Running;
					download.LocalPath = target;
					using (var input = await response.Content.ReadAsStreamAsync())
					using (var output = File.Create(target))
					{
						var buffer = new byte[16384];
						int read;
						while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							await output.WriteAsync(buffer, 0, read);
							download.SoFar += read;
						}
					}
					download.Total = download.SoFar;
					download.Status = DownloadStatus.Successful;
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is IOException || e is TaskCanceledException || e is UriFormatException)
			{
				Device.Log("W", "DownloadManager", "download " + download.Id + " failed: " + e.Message);
				download.Reason = 1000;
				download.Status = DownloadStatus.Failed;
			}
			finally
			{
				// A download of an app that has since stopped is not reported to the next one.
				if (session == Device.Ui)
				{
					var complete = new Intent(ActionDownloadComplete);
					complete.Put(ExtraDownloadId, download.Id);
					Device.Broadcast(complete, false);
					session.Enqueue(Device.DownloadEnded);
				}
			}
		}

		public ICursor InvokeQuery(Query query)
		{
			lock (downloads)
				return new RowCursor(columns, downloads.Values.Where(d => query.Ids == null || query.Ids.Contains(d.Id)).Select(d => d.Row()).ToList());
		}

		public class Request : Java.Lang.Object
		{
			public Request(Android.Net.Uri uri) { Uri = uri; }

			internal Android.Net.Uri Uri { get; }
			internal string Title { get; private set; }
			internal string Destination { get; private set; }

			/// <summary>
			/// The flags are ignored, so the download goes over any connection, whereas Android
			/// downloads only over the network types allowed.
			/// </summary>
			public Request SetAllowedNetworkTypes(DownloadNetwork flags) => this;

			/// <summary>
			/// This is ignored here, whereas Android holds the download while roaming when this is
			/// false.
			/// </summary>
			public Request SetAllowedOverRoaming(bool allowed) => this;

			public Request SetTitle(string title)
			{
				Title = title;
				return this;
			}

			/// <summary>
			/// The description is dropped, whereas Android shows it in the download notification.
			/// </summary>
			public Request SetDescription(string description) => this;

			public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath)
			{
				Destination = Path.Combine(context.GetExternalFilesDir(dirType).AbsolutePath, subPath);
				return this;
			}

			public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
			{
				Destination = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).AbsolutePath, subPath);
				return this;
			}
		}

		public class Query : Java.Lang.Object
		{
			internal long[] Ids { get; private set; }

			public Query SetFilterById(params long[] ids)
			{
				Ids = ids;
				return this;
			}
		}
	}

	[Flags]
	public enum DownloadNetwork
	{
		Mobile = 1,
		Wifi = 2
	}

	public enum DownloadStatus
	{
		Pending = 1,
		Running = 2,
		Paused = 4,
		Successful = 8,
		Failed = 16
	}

	/// <summary>Why a download waits (the downloads here never pause).</summary>
	public enum DownloadPausedReason
	{
	}
}

namespace Android.Database
{
	/// <summary>android.database.Cursor over query rows.</summary>
	public interface ICursor : IDisposable
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		int GetInt(int columnIndex);
		string GetString(int columnIndex);
		void Close();
	}

	/// <summary>A cursor over rows held in memory (Android's MatrixCursor).</summary>
	sealed class RowCursor : Java.Lang.Object, ICursor
	{
		readonly string[] columns;
		readonly List<object[]> rows;
		int position = -1;

		internal RowCursor(string[] columns, List<object[]> rows)
		{
			this.columns = columns;
			this.rows = rows;
		}

		public bool MoveToFirst() => (position = 0) < rows.Count;
		public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
		public int GetInt(int columnIndex) => Convert.ToInt32(rows[position][columnIndex]);
		public string GetString(int columnIndex) => rows[position][columnIndex]?.ToString();
		public void Close() { }
	}
}
