// Stand-in for Mono.Android's Android.Text: SpannableString (its spans kept, bounds checked as Android does),
// ISpanned, Html.FromHtml (HTML to plain text with line breaks), span styles and LinkMovementMethod. No drawing:
// spans only keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;
using Java.Lang;

namespace Android.Text
{
	public interface ISpanned : ICharSequence
	{
	}

	public abstract class SpannableStringInternal : Java.Lang.Object
	{
	}

	public class SpannableString : SpannableStringInternal, ISpanned
	{
		readonly string text;
		readonly List<(Java.Lang.Object What, int Start, int End)> spans = new List<(Java.Lang.Object, int, int)>();

		public SpannableString(string text) { this.text = text ?? throw new NullPointerException("source is null"); }

		public SpannableString(ICharSequence text) : this(text?.ToString()) { }

		public int Length() => text.Length;

		public char CharAt(int index) => text[index];

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end < start || end > text.Length)
				throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
			spans.Add((what, start, end));
		}

		public override string ToString() => text;

		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
	}

	public enum SpanTypes
	{
		ExclusiveExclusive = 33
	}

	public static class Html
	{
		/// <summary>The text of an HTML fragment: tags dropped, br/p/div/li as line breaks, entities decoded.</summary>
		public static ISpanned FromHtml(string source)
		{
			if (source == null)
				throw new NullPointerException("source is null");
			var text = Regex.Replace(source, @"\s+", " ");
			text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</?(p|div|h\d)\b[^>]*>", "\n\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<li\b[^>]*>", "\n• ", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<[^>]*>", "");
			text = Regex.Replace(WebUtility.HtmlDecode(text), @" *\n *", "\n");
			text = Regex.Replace(text, @"\n{3,}", "\n\n").Trim('\n');
			return new SpannableString(text);
		}
	}
}

namespace Android.Text.Style
{
	public class ForegroundColorSpan : Java.Lang.Object
	{
		public ForegroundColorSpan(Color color) { Color = color; }

		public Color Color { get; }
	}

	public class StyleSpan : Java.Lang.Object
	{
		public StyleSpan(TypefaceStyle style) { Style = style; }

		public TypefaceStyle Style { get; }
	}

	public class RelativeSizeSpan : Java.Lang.Object
	{
		public RelativeSizeSpan(float proportion) { SizeChange = proportion; }

		public float SizeChange { get; }
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod
	{
	}

	/// <summary>Makes links in a text view respond to taps (nothing to do without a touch screen).</summary>
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}
