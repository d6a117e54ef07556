// Part of the Android stand-in's device runtime: the phone's screen as text. The activity in front with each shown
// view indented by depth (type, id name, text and state), list rows, the open drawer and view-pager page, then open
// dialogs with their buttons, a popup menu, and the toasts, opened addresses, analytics events and crashes since
// the last screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace AndroidDevice
{
	public static partial class Device
	{
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();

		internal static PopupMenu OpenPopup { get; set; }

		/// <summary>A view as the screen shows it: where it is drawn, and the list row it belongs to.</summary>
		internal sealed class Shown
		{
			internal View View;
			internal int Depth;
			internal string Prefix;
			internal int Row = -1;
			internal AutoCompleteTextView DropDownOf;
		}

		/// <summary>The screen as text (the notes since the last screen are reported once).</summary>
		public static string Screen()
		{
			string text = null;
			if (Ui.Invoke(() => text = Render(), TimeSpan.FromSeconds(5)))
				return text;
			// Android would show "isn't responding" here; the screen cannot be read while the main thread is held.
			return "== " + (Top?.GetType().Name ?? "(no activity)") + " (not responding: the main thread is busy)\n" + string.Concat(TakeNotes().Select(n => n + "\n"));
		}

		static string Render()
		{
			var screen = new StringBuilder();
			var top = Top;
			if (top == null)
				screen.AppendLine(AtHome ? "== (home screen)" : "== (no activity)");
			else
			{
				screen.Append("== ").Append(top.GetType().Name);
				if (top.ActionBar.IsShowing && !string.IsNullOrEmpty(top.ActionBar.Title))
					screen.Append(" \"").Append(top.ActionBar.Title).Append('"');
				screen.AppendLine();
				foreach (var shown in Walk(top.Content, -1))
					screen.AppendLine(Line(shown));
			}
			foreach (var dialog in VisibleDialogs)
			{
				var alert = dialog as AlertDialog;
				screen.Append("-- ").Append(dialog.GetType().Name);
				if (!string.IsNullOrEmpty(dialog.TitleText))
					screen.Append(" \"").Append(Escape(dialog.TitleText)).Append('"');
				if (dialog is ProgressDialog progress)
				{
					screen.Append(": ").Append(Escape(progress.MessageText));
					if (!progress.Indeterminate && progress.Style == ProgressDialogStyle.Horizontal)
						screen.Append(" (").Append(progress.Progress).Append("%)");
					screen.AppendLine();
					continue;
				}
				screen.AppendLine();
				if (alert?.CustomTitle != null)
					foreach (var shown in Walk(alert.CustomTitle, 0))
						screen.Append("   ").AppendLine(Line(shown));
				if (!string.IsNullOrEmpty(alert?.MessageText))
					screen.Append("   \"").Append(Escape(alert.MessageText)).AppendLine("\"");
				foreach (var shown in Walk(dialog.Root, -1))
					screen.Append("   ").AppendLine(Line(shown));
				if (alert != null && alert.Buttons.Count > 0)
					screen.Append("   buttons:").AppendLine(string.Concat(alert.Buttons.Values.Select(b => " [" + b.Label + "]")));
			}
			if (OpenPopup != null && OpenPopup.Context == top)
				screen.Append("-- PopupMenu:").AppendLine(string.Concat(OpenPopup.Titles.Select(t => " [" + t + "]")));
			foreach (var note in TakeNotes())
				screen.AppendLine(note);
			return screen.ToString();
		}

		/// <summary>The shown dialogs of the activity in front (those of activities behind it are hidden with them).</summary>
		internal static IEnumerable<Dialog> VisibleDialogs
		{
			get
			{
				var top = Top;
				lock (Dialogs)
					return Dialogs.Where(d => d.IsVisible && d.Context == top).ToList();
			}
		}

		/// <summary>The views a tree shows, in drawing order: only the pager's current page, only an open drawer.</summary>
		internal static IEnumerable<Shown> Walk(View view, int depth, string prefix = "", int row = -1)
		{
			if (view.Visibility != ViewStates.Visible)
				yield break;
			if (depth >= 0)
				yield return new Shown { View = view, Depth = depth, Prefix = prefix, Row = row };
			if (view is AdapterView adapterView)
			{
				adapterView.EnsureRows();
				for (int i = 0; i < adapterView.ChildCount; i++)
				{
					var childDepth = depth + 1;
					var marker = "[" + i + "] ";
					if (adapterView is ExpandableListView expandable)
					{
						var (group, child) = expandable.RowAt(i);
						marker = child < 0 ? "[" + i + (expandable.IsGroupExpanded(group) ? "-] " : "+] ") : "[" + i + "] ";
						childDepth += child < 0 ? 0 : 1;
					}
					foreach (var shown in Walk(adapterView.GetChildAt(i), childDepth, marker, i))
						yield return shown;
				}
				yield break;
			}
			if (view is AutoCompleteTextView box && box.IsPopupShowing)
			{
				box.DropDown.EnsureRows();
				for (int i = 0; i < box.DropDown.ChildCount; i++)
					foreach (var shown in Walk(box.DropDown.GetChildAt(i), depth + 1, "[" + i + "] ", i))
					{
						shown.DropDownOf = box;
						yield return shown;
					}
			}
			IEnumerable<View> children = (view as ViewGroup)?.Children.ToList() ?? new List<View>();
			if (view is ViewPager pager)
				children = pager.CurrentPage == null ? new View[0] : new[] { pager.CurrentPage };
			if (view is DrawerLayout drawer)
				children = children.Where(child => !drawer.IsDrawer(child) || child == drawer.OpenDrawerView);
			foreach (var child in children)
				foreach (var shown in Walk(child, depth + 1))
					yield return shown;
		}

		static string Line(Shown shown)
		{
			var view = shown.View;
			var line = new StringBuilder(new string(' ', 2 * shown.Depth)).Append(shown.Prefix).Append(view.GetType().Name);
			var name = IdName(view);
			if (name != null)
				line.Append(' ').Append(name);
			if (view is TextView text)
			{
				if (text.Text.Length > 0 || text.Hint == null)
					line.Append(" \"").Append(Escape(text.Text)).Append('"');
				else
					line.Append(" hint=\"").Append(Escape(text.Hint)).Append('"');
				if (text.TextSize != 28f)
					line.Append(" size=").Append((text.TextSize / 2f).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)).Append("sp");
			}
			if (view is CompoundButton button)
				line.Append(button.Checked ? " [x]" : " [ ]");
			if (view is ImageView image && image.ImageName != null)
				line.Append(" image=").Append(image.ImageName);
			if (view is SeekBar seek)
				line.Append(" progress=").Append(seek.Progress).Append('/').Append(seek.Max);
			if (view is Spinner spinner)
				line.Append(" selected=").Append(spinner.SelectedItemPosition);
			if (view is ViewPager pager && pager.Adapter != null)
				line.Append(" page=").Append(pager.CurrentItem);
			if (view is DrawerLayout drawer && drawer.OpenDrawerView != null)
				line.Append(" drawer-open");
			if (!view.Enabled)
				line.Append(" disabled");
			if (view.IsFocused)
				line.Append(" focused");
			return line.ToString();
		}

		/// <summary>The id's name when the app's Resource class has it.</summary>
		static string IdName(View view)
		{
			var name = view.Id == View.NoId ? null : Resources.Name(view.Id);
			return name == null || name.StartsWith("0x", System.StringComparison.Ordinal) ? null : name;
		}

		static string Escape(string text) => (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n");
	}
}
