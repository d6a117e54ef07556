// Stand-in for Mono.Android's Android.Text: SpannableString (span bounds checked as Android does), ISpanned,
// Html.FromHtml (HTML to plain text with line breaks), span styles and LinkMovementMethod. No drawing: the text is
// shown plain and spans are not kept.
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

		public SpannableString(string text) { this.text = text ?? throw new NullPointerException("source is null"); }

		public int Length() => text.Length;

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end < start || end > text.Length)
				throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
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
		public ForegroundColorSpan(Color color) { }
	}

	public class StyleSpan : Java.Lang.Object
	{
		public StyleSpan(TypefaceStyle style) { }
	}

	public class RelativeSizeSpan : Java.Lang.Object
	{
		public RelativeSizeSpan(float proportion) { }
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
