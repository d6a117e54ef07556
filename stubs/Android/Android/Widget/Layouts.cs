// Stand-in for Mono.Android's Android.Widget layouts and plain views: LinearLayout (with its LayoutParams),
// FrameLayout, ScrollView (its scroll position and OnScrollChanged), ImageView (the image it shows, by name), and
// SeekBar (progress and ProgressChanged).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidDevice;

namespace Android.Widget
{
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Orientation Orientation { get; set; }

		public void SetGravity(GravityFlags gravity) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }

			public LayoutParams(int width, int height, float weight) : base(width, height) { }

			public GravityFlags Gravity { get; set; }
		}
	}

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>Scrolls by moving its offset; each change reaches OnScrollChanged as Android reports it.</summary>
	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }

		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		internal int ScrollY { get; private set; }

		public void ScrollTo(int x, int y)
		{
			if (y == ScrollY)
				return;
			var old = ScrollY;
			ScrollY = Math.Max(0, y);
			ScrollChanged(0, ScrollY, 0, old);
		}

		public void SmoothScrollBy(int dx, int dy) => ScrollTo(0, ScrollY + dy);

		/// <summary>Up goes to the top; Down goes one screen further (no content heights here).</summary>
		public bool FullScroll(FocusSearchDirection direction)
		{
			ScrollTo(0, direction == FocusSearchDirection.Up ? 0 : ScrollY + 1280);
			return true;
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>What is shown: a drawable's name or a bitmap's file, for the screen.</summary>
		internal string ImageName { get; set; }

		public void SetImageResource(int resId) => ImageName = Device.Resources.Name(resId);

		public void SetImageBitmap(Bitmap bm) => ImageName = bm == null ? null : bm.ToString();

		public void SetMaxHeight(int maxHeight) { }
	}

	public class SeekBar : View
	{
		int progress;

		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int Max { get; set; } = 100;

		/// <summary>Moves the thumb (clamped to 0..Max); a change raises ProgressChanged.</summary>
		public int Progress
		{
			get => progress;
			set
			{
				value = Math.Max(0, Math.Min(Max, value));
				if (value == progress)
					return;
				progress = value;
				ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(value));
			}
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(int progress) { Progress = progress; }

			public int Progress { get; }
		}
	}
}
