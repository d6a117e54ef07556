// Stand-in for the Android Support v4 library's Android.Support.V4.Widget.DrawerLayout: the first child is the
// content, the others are drawers, shown only while open; opening and closing reach its events and its listener.
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	public class DrawerLayout : ViewGroup
	{
		IDrawerListener listener;

		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
		public event EventHandler<DrawerSlideEventArgs> DrawerSlide;

		/// <summary>The drawer child that is open, or null.</summary>
		internal View OpenDrawerView { get; private set; }

		public void SetDrawerListener(IDrawerListener listener) => this.listener = listener;

		public void OpenDrawer(View drawerView)
		{
			if (OpenDrawerView == drawerView)
				return;
			CloseDrawers();
			OpenDrawerView = drawerView;
			DrawerSlide?.Invoke(this, new DrawerSlideEventArgs());
			DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs());
			listener?.OnDrawerOpened(drawerView);
			RequestLayout();
		}

		public void CloseDrawers()
		{
			var drawer = OpenDrawerView;
			if (drawer == null)
				return;
			OpenDrawerView = null;
			DrawerSlide?.Invoke(this, new DrawerSlideEventArgs());
			listener?.OnDrawerClosed(drawer);
			RequestLayout();
		}

		public bool IsDrawerOpen(int drawerGravity) => OpenDrawerView != null;

		/// <summary>The drawers are the children after the first.</summary>
		internal bool IsDrawer(View child) => Children.IndexOf(child) > 0;

		public interface IDrawerListener
		{
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
		}

		public class DrawerOpenedEventArgs : EventArgs
		{
		}

		public class DrawerSlideEventArgs : EventArgs
		{
		}
	}
}
