// Stand-in for Mono.Android's Android.Graphics: Color (ARGB values and ParseColor), Typeface, Rect, and Bitmap /
// BitmapFactory, which read only an image file's size (PNG, GIF, JPEG). No pixels are drawn or decoded.
using System;
using System.Globalization;
using System.IO;

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb) { ToArgb = argb; }

		public int ToArgb { get; }

		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color DarkGreen => new Color(unchecked((int)0xFF006400));
		public static Color Gray => new Color(unchecked((int)0xFF808080));
		public static Color Purple => new Color(unchecked((int)0xFF800080));
		public static Color Red => new Color(unchecked((int)0xFFFF0000));
		public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));

		/// <summary>#RRGGBB or #AARRGGBB; anything else is refused as Android refuses it.</summary>
		public static Color ParseColor(string colorString)
		{
			if (colorString != null && colorString.StartsWith("#", StringComparison.Ordinal) && (colorString.Length == 7 || colorString.Length == 9)
				&& uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
				return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
			throw new Java.Lang.IllegalArgumentException("Unknown color");
		}

		public static implicit operator int(Color color) => color.ToArgb;
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3
	}

	public class Typeface : Java.Lang.Object
	{
	}

	public class Rect : Java.Lang.Object
	{
	}

	/// <summary>An image by its file and size.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		readonly string source;

		internal Bitmap(string source, int width, int height)
		{
			this.source = source;
			Width = width;
			Height = height;
		}

		public int Width { get; }

		public int Height { get; }

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth <= 0 || dstHeight <= 0)
				throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
			return new Bitmap(src.source, dstWidth, dstHeight);
		}

		public override string ToString() => Path.GetFileName(source) + " " + Width + "x" + Height;
	}

	public static class BitmapFactory
	{
		/// <summary>The image in the file, or null when it is missing or not an image.</summary>
		public static Bitmap DecodeFile(string pathName)
		{
			try
			{
				var b = File.ReadAllBytes(pathName);
				if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
					return new Bitmap(pathName, b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
				if (b.Length > 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
					return new Bitmap(pathName, b[6] | b[7] << 8, b[8] | b[9] << 8);
				for (int i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length; i += 2 + (b[i + 2] << 8 | b[i + 3]))
					if (b[i] == 0xFF && b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
						return new Bitmap(pathName, b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
				return null;
			}
			catch (IOException)
			{
				return null;
			}
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
	}
}
