// Stand-in for the Android Support v4 library's Android.Support.V4.App: FragmentActivity, its support Fragment and
// FragmentManager, FragmentPagerAdapter (each page a fragment whose view goes into the pager) and
// ActionBarDrawerToggle (the drawer listener the app subclasses).
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using AndroidDevice;
using Activity = Android.App.Activity;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Activity
	{
		FragmentManager supportFragmentManager;

		public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);
	}

	public class Fragment : Java.Lang.Object, IHostedFragment
	{
		internal FragmentActivity Activity { get; private set; }

		public Android.Views.View View { get; private set; }

		public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		Android.App.Activity.LifeState IHostedFragment.FragmentState { get; set; }
		Android.Views.View IHostedFragment.FragmentView => View;
		int IHostedFragment.ContainerId { get; set; }

		void IHostedFragment.Attach(Activity activity) => Activity = activity as FragmentActivity;

		void IHostedFragment.Create(LayoutInflater inflater, ViewGroup container)
		{
			View = OnCreateView(inflater, container, null);
		}

		void IHostedFragment.Start() { }
		void IHostedFragment.Resume() { }
		void IHostedFragment.Pause() { }
		void IHostedFragment.Stop() { }
		void IHostedFragment.Destroy() { }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal FragmentManager(FragmentActivity activity) { Activity = activity; }

		internal FragmentActivity Activity { get; }
	}

	/// <summary>Pages that are fragments: a page's fragment is added at once and its view is the page.</summary>
	public abstract class FragmentPagerAdapter : PagerAdapter
	{
		readonly FragmentManager manager;

		protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			var fragment = GetItem(position);
			FragmentSteps.Add(manager.Activity, fragment, container, container.Id);
			return fragment;
		}

		public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object) => (@object as Fragment)?.View == view;
	}

	/// <summary>Listens to a drawer and keeps the action bar's drawer indicator in step (nothing drawn here).</summary>
	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }

		public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
		public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
	}
}
