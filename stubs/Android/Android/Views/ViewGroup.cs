// Stand-in for Mono.Android's Android.Views.ViewGroup and LayoutInflater: children kept in order (a child has one
// parent, as on Android), FindViewById walking the tree, and layouts built from the app's layout XML.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using AndroidDevice;

namespace Android.Views
{
	public class ViewGroup : View, IViewParent
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int ChildCount => Children.Count;

		public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

		public int IndexOfChild(View child) => Children.IndexOf(child);

		public virtual void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.Parent = this;
			if (index < 0)
				Children.Add(child);
			else
				Children.Insert(index, child);
			Device.RequestLayout();
		}

		public void RemoveView(View view)
		{
			if (Children.Remove(view))
				view.Parent = null;
			Device.RequestLayout();
		}

		public void RemoveAllViews()
		{
			foreach (var child in Children)
				child.Parent = null;
			Children.Clear();
			Device.RequestLayout();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in Children.ToArray())
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void PerformLayout()
		{
			foreach (var child in Children.ToArray())
				child.PerformLayout();
		}

		/// <summary>How big a child wants to be (nothing is measured here).</summary>
		public class LayoutParams : Java.Lang.Object
		{
			public LayoutParams(int width, int height) { }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }

			public void SetMargins(int left, int top, int right, int bottom) { }
		}
	}

	/// <summary>Builds views from the app's layout XML (Resources/layout/NAME.xml).</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		internal LayoutInflater(Context context) { this.context = context; }

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		/// <summary>The layout's root view; when attached to root, root itself is returned.</summary>
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = LayoutBuilder.Build(context, resource);
			if (attachToRoot && root != null)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}
	}
}
