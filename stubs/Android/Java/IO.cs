// Stand-in for Mono.Android's Java.IO.File and Java.IO.RandomAccessFile, on the host's file system.
using System;
using System.IO;

namespace Java.IO
{
	/// <summary>java.io.File: a path, with the checks and sizes the app reads.</summary>
	public class File : Java.Lang.Object
	{
		public File(string path) { Path = path; }

		public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }

		public string Path { get; }

		public string AbsolutePath => System.IO.Path.GetFullPath(Path);

		public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

		public long TotalSpace => new DriveInfo(AbsolutePath).TotalSize;

		public long FreeSpace => new DriveInfo(AbsolutePath).AvailableFreeSpace;

		public override string ToString() => Path;
	}

	/// <summary>java.io.RandomAccessFile opened for reading lines.</summary>
	public class RandomAccessFile : Java.Lang.Object
	{
		readonly StreamReader reader;

		public RandomAccessFile(string name, string mode)
		{
			try
			{
				reader = new StreamReader(name);
			}
			catch (System.Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				throw new FileNotFoundException(name + ": " + e.Message);
			}
		}

		public string ReadLine() => reader.ReadLine();

		protected override void Dispose(bool disposing) => reader.Dispose();
	}

	public class FileNotFoundException : Java.Lang.Exception
	{
		public FileNotFoundException(string message) : base(message) { }
	}
}
