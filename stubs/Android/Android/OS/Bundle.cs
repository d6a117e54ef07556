// Stand-in for Mono.Android's Android.OS.Bundle: a string-keyed bag of values (intent extras, analytics parameters).
using System.Collections.Generic;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void PutString(string key, string value) => values[key] = value;

		public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;

		/// <summary>The value under key as a Java object (a boxed value, or the peer itself).</summary>
		public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var value) ? Java.Lang.Object.From(value) : null;

		internal ICollection<string> KeySet() => values.Keys;

		internal void Put(string key, object value) => values[key] = value;

		internal object GetValue(string key) => values.TryGetValue(key, out var value) ? value : null;
	}
}
