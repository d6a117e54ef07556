// Stand-in for Mono.Android's Android.Widget layouts and plain views: LinearLayout (with its LayoutParams),
// FrameLayout, RelativeLayout, ScrollView (its scroll position and OnScrollChanged), ImageView and ImageButton
// (the image they show, by name), and SeekBar (progress and ProgressChanged).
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

			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

			public float Weight { get; set; }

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

		public enum ScaleType
		{
			FitXy = 1
		}
	}

	public class SeekBar : View
	{
		int progress;

		public SeekBar(Context context) : base(context) { }

		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int Max { get; set; } = 100;

		public int Progress
		{
			get => progress;
			set => SetProgress(value, false);
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		/// <summary>Moves the thumb (clamped to 0..Max); a change raises ProgressChanged.</summary>
		internal void SetProgress(int value, bool fromUser)
		{
			value = Math.Max(0, Math.Min(Max, value));
			if (value == progress)
				return;
			progress = value;
			ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; }

			public int Progress { get; }

			public bool FromUser { get; }
		}
	}
}
