// Stand-in for Mono.Android's Java.Lang types: the peer base class Java.Lang.Object (with the conversions Xamarin
// gives it to and from .NET values), ICharSequence, the Java exceptions the app catches, and JavaSystem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Java.Lang
{
	/// <summary>Base of every Java peer. A .NET value converted to it (int, string, arrays) is kept boxed inside.</summary>
	public class Object : IDisposable
	{
		static long lastHandle;
		IntPtr handle = new IntPtr(Interlocked.Increment(ref lastHandle));
		internal readonly object Value;

		public Object() { }

		internal Object(object value) { Value = value; }

		/// <summary>Non-zero until the peer is disposed.</summary>
		public IntPtr Handle => handle;

		public void Dispose()
		{
			Dispose(true);
			handle = IntPtr.Zero;
		}

		protected virtual void Dispose(bool disposing) { }

		public override string ToString() => Value != null ? Convert.ToString(Value, CultureInfo.InvariantCulture) : base.ToString();

		/// <summary>Wraps a .NET value (or returns it when it already is a peer).</summary>
		internal static Object From(object value) => value == null ? null : value as Object ?? new Boxed(value);

		public static implicit operator Object(int value) => new Boxed(value);
		public static implicit operator Object(string value) => value == null ? null : new Boxed(value);
		public static implicit operator Object(string[] value) => value == null ? null : new Boxed(value);
		public static explicit operator int(Object value) => Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
		public static explicit operator string(Object value) => value?.ToString();
		public static explicit operator string[](Object value) => (string[])value?.Value;
		public static explicit operator byte[](Object value) => (byte[])value?.Value;
		public static explicit operator Object[](Object value) => (Object[])value?.Value;
	}

	/// <summary>A boxed .NET value (Java's Integer, String, arrays); IConvertible so Convert.ToInt32 reads it back.</summary>
	sealed class Boxed : Object, IConvertible
	{
		internal Boxed(object value) : base(value) { }

		public override bool Equals(object obj) => obj is Boxed other ? Equals(Value, other.Value) : Equals(Value, obj);
		public override int GetHashCode() => Value?.GetHashCode() ?? 0;
		TypeCode IConvertible.GetTypeCode() => Convert.GetTypeCode(Value);
		bool IConvertible.ToBoolean(IFormatProvider p) => Convert.ToBoolean(Value, p);
		byte IConvertible.ToByte(IFormatProvider p) => Convert.ToByte(Value, p);
		char IConvertible.ToChar(IFormatProvider p) => Convert.ToChar(Value, p);
		DateTime IConvertible.ToDateTime(IFormatProvider p) => Convert.ToDateTime(Value, p);
		decimal IConvertible.ToDecimal(IFormatProvider p) => Convert.ToDecimal(Value, p);
		double IConvertible.ToDouble(IFormatProvider p) => Convert.ToDouble(Value, p);
		short IConvertible.ToInt16(IFormatProvider p) => Convert.ToInt16(Value, p);
		int IConvertible.ToInt32(IFormatProvider p) => Convert.ToInt32(Value, p);
		long IConvertible.ToInt64(IFormatProvider p) => Convert.ToInt64(Value, p);
		sbyte IConvertible.ToSByte(IFormatProvider p) => Convert.ToSByte(Value, p);
		float IConvertible.ToSingle(IFormatProvider p) => Convert.ToSingle(Value, p);
		string IConvertible.ToString(IFormatProvider p) => Convert.ToString(Value, p);
		object IConvertible.ToType(Type t, IFormatProvider p) => Convert.ChangeType(Value, t, p);
		ushort IConvertible.ToUInt16(IFormatProvider p) => Convert.ToUInt16(Value, p);
		uint IConvertible.ToUInt32(IFormatProvider p) => Convert.ToUInt32(Value, p);
		ulong IConvertible.ToUInt64(IFormatProvider p) => Convert.ToUInt64(Value, p);
	}

	/// <summary>java.lang.CharSequence.</summary>
	public interface ICharSequence : IEnumerable<char>
	{
		int Length();
		string ToString();
	}

	/// <summary>A plain char sequence over a string (what Xamarin passes for a .NET string).</summary>
	class CharSequence : Object, ICharSequence
	{
		readonly string text;

		internal CharSequence(string text) { this.text = text ?? ""; }

		public int Length() => text.Length;
		public override string ToString() => text;
		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
	}

	/// <summary>java.lang.Throwable/Exception as Xamarin raises them: a .NET exception.</summary>
	public class Exception : System.Exception
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public class IndexOutOfBoundsException : RuntimeException
	{
		public IndexOutOfBoundsException(string message) : base(message) { }
	}

	public class NullPointerException : RuntimeException
	{
		public NullPointerException(string message) : base(message) { }
	}

	/// <summary>java.lang.System.</summary>
	public static class JavaSystem
	{
		public static string GetProperty(string name) =>
			name == "http.agent" ? "Dalvik/2.1.0 (Linux; U; Android 10; " + Android.OS.Build.Model + " Build/QP1A)" : null;
	}
}
