// Stand-in for Mono.Android's Android.Views.View: a node of the view tree that keeps what the app sets (id,
// visibility, enabled, tags, layout parameters) and raises Click, LongClick and Touch when the device delivers
// input. No drawing: sizes and positions are zero.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using AndroidDevice;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public const int NoId = -1;

		static readonly Binder windowToken = new Binder();
		Dictionary<int, Java.Lang.Object> keyedTags;
		ViewStates visibility = ViewStates.Visible;
		ViewTreeObserver observer;

		public View(Context context) { Context = context; }

		public View(Context context, IAttributeSet attrs) : this(context) { }

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

		public Context Context { get; }

		/// <summary>The activity or dialog whose window this view is the root of.</summary>
		internal object Host { get; set; }

		public int Id { get; set; } = NoId;

		public IViewParent Parent { get; internal set; }

		public ViewStates Visibility
		{
			get => visibility;
			set
			{
				visibility = value;
				Device.RequestLayout();
			}
		}

		public virtual bool Enabled { get; set; } = true;

		public bool Clickable { get; set; }

		public bool LongClickable { get; set; }

		public virtual bool Selected { get; set; }

		public bool HapticFeedbackEnabled { get; set; } = true;

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public Java.Lang.Object Tag { get; set; }

		public int Height => 0;
		public int Bottom => 0;
		public int MeasuredHeight => 0;
		public int MeasuredWidth => 0;

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<DragEventArgs> Drag;

		internal bool HasClick => Click != null;
		internal bool HasLongClick => LongClick != null;
		internal bool HasTouch => Touch != null;

		/// <summary>Shown when it and every parent up to an activity's or dialog's window are visible.</summary>
		public bool IsShown
		{
			get
			{
				for (var view = this; view != null; view = view.Parent as View)
				{
					if (view.visibility != ViewStates.Visible)
						return false;
					if (view.Host != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>The root of the tree this view is in.</summary>
		internal View Root
		{
			get
			{
				var view = this;
				while (view.Parent is View parent)
					view = parent;
				return view;
			}
		}

		public IBinder WindowToken => Root.Host != null ? windowToken : null;

		public ViewTreeObserver ViewTreeObserver => Root.observer ??= new ViewTreeObserver();

		public bool IsFocused => (Root.Host as Android.App.Activity)?.Focused == this;

		/// <summary>The activity that keeps the focus for this view's window (its own, or its dialog's).</summary>
		Android.App.Activity FocusOwner => Root.Host as Android.App.Activity ?? (Root.Host as Android.App.Dialog)?.Context as Android.App.Activity;

		public void SetTag(int key, Java.Lang.Object tag) => (keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;

		public Java.Lang.Object GetTag(int key) => keyedTags != null && keyedTags.TryGetValue(key, out var tag) ? tag : null;

		public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public static View Inflate(Context context, int resource, ViewGroup root) => new LayoutInflater(context).Inflate(resource, root);

		public bool Post(Action action)
		{
			Device.Ui.Enqueue(action);
			return true;
		}

		public void Invalidate() { }

		public void RequestLayout() => Device.RequestLayout();

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }

		public float GetY() => 0;

		public void GetLocationOnScreen(int[] location)
		{
			location[0] = 0;
			location[1] = 0;
		}

		public void SetBackgroundResource(int resid) { }

		public void SetBackgroundDrawable(Drawable background) { }

		public void SetPadding(int left, int top, int right, int bottom) { }

		public void SetMinimumHeight(int minHeight) { }

		/// <summary>Gives this view the focus of its activity's window.</summary>
		public bool RequestFocus()
		{
			var activity = FocusOwner;
			if (activity == null || !Enabled)
				return false;
			var old = activity.Focused;
			if (old == this)
				return true;
			activity.Focused = this;
			old?.OnFocusChanged(false, FocusSearchDirection.Down, null);
			OnFocusChanged(true, FocusSearchDirection.Down, null);
			return true;
		}

		public void ClearFocus()
		{
			var activity = FocusOwner;
			if (activity?.Focused != this)
				return;
			activity.Focused = null;
			OnFocusChanged(false, FocusSearchDirection.Down, null);
		}

		protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect) { }

		public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;

		protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

		internal void ScrollChanged(int l, int t, int oldl, int oldt) => OnScrollChanged(l, t, oldl, oldt);

		/// <summary>A tap, as the touch system delivers it: Touch gets the press and the release and takes the tap
		/// (handled, as the app leaves it), else Click.</summary>
		internal virtual void PerformClick()
		{
			if (Touch != null)
			{
				Touch(this, new TouchEventArgs());
				Touch(this, new TouchEventArgs());
				return;
			}
			Click?.Invoke(this, EventArgs.Empty);
		}

		internal void PerformLongClick() => LongClick?.Invoke(this, new LongClickEventArgs());

		internal virtual void PerformLayout() { }

		public class LongClickEventArgs : EventArgs
		{
		}

		public class TouchEventArgs : EventArgs
		{
		}

		public class FocusChangeEventArgs : EventArgs
		{
		}

		public class DragEventArgs : EventArgs
		{
		}
	}

	public interface IViewParent
	{
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum FocusSearchDirection
	{
		Up = 33,
		Down = 130
	}

	/// <summary>Global layout listeners of a window, called after each layout pass.</summary>
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Add(listener);

		internal void DispatchGlobalLayout()
		{
			foreach (var listener in listeners.ToArray())
				listener.OnGlobalLayout();
		}

		public interface IOnGlobalLayoutListener
		{
			void OnGlobalLayout();
		}
	}
}
