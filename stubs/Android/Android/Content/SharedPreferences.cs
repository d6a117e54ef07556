// Stand-in for Mono.Android's Android.Content.ISharedPreferences and its editor: each preferences file is kept in
// the device's data folder (shared_prefs/NAME.xml, in Android's own <map> format), so it outlives the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	public interface ISharedPreferences : IDisposable
	{
		bool Contains(string key);
		int GetInt(string key, int defValue);
		bool GetBoolean(string key, bool defValue);
		string GetString(string key, string defValue);
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IDisposable
	{
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
		void Apply();
	}

	/// <summary>One preferences file: values in memory, written back to its XML file on each commit.</summary>
	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly string path;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal SharedPreferences(string path)
		{
			this.path = path;
			if (!File.Exists(path))
				return;
			foreach (var element in XDocument.Load(path).Root.Elements())
			{
				var key = (string)element.Attribute("name");
				var value = (string)element.Attribute("value");
				values[key] = element.Name.LocalName switch
				{
					"int" => int.Parse(value, CultureInfo.InvariantCulture),
					"long" => long.Parse(value, CultureInfo.InvariantCulture),
					"boolean" => bool.Parse(value),
					"set" => (object)element.Elements("string").Select(e => e.Value).ToList(),
					_ => element.Value
				};
			}
		}

		/// <summary>
		/// A key stored with another type throws InvalidCastException here, where Android throws
		/// ClassCastException.
		/// </summary>
		T Get<T>(string key, T defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var value) ? (T)value : defValue;
		}

		public bool Contains(string key)
		{
			lock (values)
				return values.ContainsKey(key);
		}

		public int GetInt(string key, int defValue) => Get(key, defValue);
		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
		public string GetString(string key, string defValue) => Get(key, defValue);
		public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get<List<string>>(key, null) ?? defValues;
		public ISharedPreferencesEditor Edit() => new Editor(this);

		void Write(Dictionary<string, object> changes, bool clear)
		{
			lock (values)
			{
				if (clear)
					values.Clear();
				foreach (var change in changes)
				{
					if (change.Value == null)
						values.Remove(change.Key);
					else
						values[change.Key] = change.Value;
				}
				var map = new XElement("map", values.Select(pair => pair.Value switch
				{
					string text => new XElement("string", new XAttribute("name", pair.Key), text),
					List<string> set => new XElement("set", new XAttribute("name", pair.Key), set.Select(s => new XElement("string", s))),
					_ => new XElement(pair.Value is int ? "int" : pair.Value is long ? "long" : "boolean", new XAttribute("name", pair.Key),
						new XAttribute("value", Convert.ToString(pair.Value, CultureInfo.InvariantCulture).ToLowerInvariant()))
				}));
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n" + map + "\n");
			}
		}

		/// <summary>Changes gathered until Commit or Apply; a null value removes the key.</summary>
		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			bool clear;

			internal Editor(SharedPreferences owner) { this.owner = owner; }

			ISharedPreferencesEditor Put(string key, object value)
			{
				changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
			public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
			public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
			public ISharedPreferencesEditor Remove(string key) => Put(key, null);

			public ISharedPreferencesEditor Clear()
			{
				clear = true;
				return this;
			}

			/// <summary>
			/// Returns true or throws when the file cannot be written, whereas Android returns
			/// false when the disk write fails.
			/// </summary>
			public bool Commit()
			{
				owner.Write(changes, clear);
				changes.Clear();
				clear = false;
				return true;
			}

			/// <summary>
			/// Writes the file at once on the calling thread, whereas Android applies the change in
			/// memory and writes to disk in the background.
			/// </summary>
			public void Apply() => Commit();
		}
	}
}
