// Part of the Android stand-in's device runtime: input from the host as a user gives it (tap, long press, typing,
// the keyboard's action key, picking a list row, ticking a box, Back, an incoming SMS), each run on the main thread,
// then a wait until the app is idle and the screen. Targets are an id name of Resource.Id or "a text shown".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;

namespace AndroidDevice
{
	/// <summary>A command the screen cannot carry out (no such target, wrong kind of view).</summary>
	public sealed class InputException : Exception
	{
		public InputException(string message) : base(message) { }
	}

	public static partial class Device
	{
		/// <summary>
		/// Runs one command line (screen, click T, longclick T, type T text, done T, pick T N|"text", check T, scroll T,
		/// back, sms FROM text, wait SECONDS), waits until idle and gives the screen, after a "! ..." line if the
		/// command failed or the app did not become idle.
		/// </summary>
		public static string Command(string line)
		{
			var error = "";
			try
			{
				Execute(line.Trim());
			}
			catch (InputException e)
			{
				error = "! " + e.Message + "\n";
			}
			if (!WaitIdle())
				error += "! still busy after " + Settings.IdleTimeout.TotalSeconds + " s\n";
			return error + Screen();
		}

		static void Execute(string line)
		{
			var match = Regex.Match(line, "^(\\S+)\\s*(\"(?:[^\"\\\\]|\\\\.)*\"(?:\\[\\d+\\])?|\\S+)?\\s*(.*)$");
			var verb = match.Groups[1].Value.ToLowerInvariant();
			var target = match.Groups[2].Value;
			var rest = match.Groups[3].Value;
			switch (verb)
			{
				case "":
				case "screen":
					return;
				case "back":
					OnMain(Back);
					return;
				case "wait":
					if (!double.TryParse(target, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
						throw new InputException("wait: how many seconds?");
					Thread.Sleep(TimeSpan.FromSeconds(seconds));
					return;
				case "sms":
					if (target == "")
						throw new InputException("sms: from which number?");
					ReceiveSms(target, Unquote(rest));
					return;
			}
			if (target == "")
				throw new InputException(verb + ": which view?");
			OnMain(() =>
			{
				switch (verb)
				{
					case "click":
						Click(target);
						break;
					case "longclick":
						LongClick(Find(target));
						break;
					case "type":
						Type(Find(target), Unquote(rest));
						break;
					case "done":
						As<TextView>(Find(target), "an edit box").PerformEditorAction();
						break;
					case "pick":
						Pick(Find(target), Unquote(rest));
						break;
					case "check":
						As<CompoundButton>(Find(target), "a check box").PerformClick();
						break;
					case "scroll":
						Scroll(Find(target));
						break;
					default:
						throw new InputException("unknown command " + verb);
				}
			});
		}

		/// <summary>Runs input on the main thread; an exception of the app's code is a crash, as on Android.</summary>
		static void OnMain(Action action)
		{
			try
			{
				if (!Ui.Invoke(action, Settings.IdleTimeout))
					throw new InputException("the main thread is busy: the input waits in its queue");
			}
			catch (InputException)
			{
				throw;
			}
			catch (Exception e)
			{
				Crash(e);
			}
		}

		static string Unquote(string text)
		{
			text = text.Trim();
			return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"'
				? Regex.Unescape(text.Substring(1, text.Length - 2)) : text;
		}

		static T As<T>(Shown shown, string kind) where T : View =>
			shown.View as T ?? throw new InputException(shown.View.GetType().Name + " is not " + kind);

		/// <summary>The views input can reach now: a popup menu or dialog in front hides the activity, an open drawer its content.</summary>
		static List<Shown> Reachable()
		{
			var dialog = VisibleDialogs.LastOrDefault();
			if (dialog != null)
			{
				var views = Walk(dialog.Root, -1).ToList();
				if ((dialog as AlertDialog)?.CustomTitle != null)
					views.InsertRange(0, Walk(((AlertDialog)dialog).CustomTitle, 0));
				return views;
			}
			var top = Top ?? throw new InputException("no activity on screen");
			var shown = Walk(top.Content, -1).ToList();
			var drawer = shown.Select(s => s.View).OfType<Android.Support.V4.Widget.DrawerLayout>().FirstOrDefault(d => d.OpenDrawerView != null);
			if (drawer != null)
				shown = Walk(drawer.OpenDrawerView, 0).ToList();
			// An open drop-down lies over the rest of the window.
			return shown.Where(s => s.DropDownOf != null).Concat(shown.Where(s => s.DropDownOf == null)).ToList();
		}

		/// <summary>T is an id name or a quoted text, with [N] for the N-th (from 0) of several.</summary>
		static (string Text, string Id, int Index) ParseTarget(string target)
		{
			var match = Regex.Match(target, "^(?:\"(?<text>(?:[^\"\\\\]|\\\\.)*)\"|(?<id>[^\\[]+))(?:\\[(?<n>\\d+)\\])?$");
			if (!match.Success)
				throw new InputException("bad target " + target);
			var index = match.Groups["n"].Success ? int.Parse(match.Groups["n"].Value) : 0;
			return match.Groups["text"].Success ? (Regex.Unescape(match.Groups["text"].Value), null, index) : (null, match.Groups["id"].Value, index);
		}

		static string TextOf(View view) => view is TextView text ? text.Text : (view as ImageView)?.ImageName;

		/// <summary>The view's text (or image) holds the given text, in any case.</summary>
		static bool Shows(View view, string text) => TextOf(view)?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

		/// <summary>A row shows the given text in one of its views.</summary>
		static bool RowShows(View row, string text) => Walk(row, 0).Any(s => Shows(s.View, text));

		internal static Shown Find(string target)
		{
			var (text, id, index) = ParseTarget(target);
			var shown = Reachable();
			List<Shown> found;
			if (id != null)
			{
				var number = Resources.IdOfName(id);
				if (number == 0)
					throw new InputException("no id " + id + " in Resource.Id");
				found = shown.Where(s => s.View.Id == number).ToList();
			}
			else
			{
				found = shown.Where(s => TextOf(s.View)?.Trim() == text).ToList();
				if (found.Count == 0)
					found = shown.Where(s => Shows(s.View, text)).ToList();
			}
			if (index >= found.Count)
				throw new InputException("nothing shown matches " + target);
			return found[index];
		}

		/// <summary>A tap: a popup item or dialog button by its label, else the deepest view that takes the tap.</summary>
		static void Click(string target)
		{
			var (text, _, index) = ParseTarget(target);
			if (OpenPopup != null && OpenPopup.Context == Top)
			{
				var item = Array.FindIndex(OpenPopup.Titles, title => title == text);
				if (item < 0)
					throw new InputException("the popup menu has no item " + target);
				OpenPopup.Press(item);
				return;
			}
			if (VisibleDialogs.LastOrDefault() is AlertDialog alert && text != null)
			{
				var buttons = alert.Buttons.Where(b => string.Equals(b.Value.Label?.Trim(), text, StringComparison.OrdinalIgnoreCase)).ToList();
				if (index < buttons.Count)
				{
					alert.Press(buttons[index].Key);
					return;
				}
			}
			var shown = Find(target);
			if (shown.DropDownOf != null)
			{
				shown.DropDownOf.PerformCompletion(shown.Row);
				return;
			}
			foreach (var view in AndParents(shown.View))
			{
				if (!view.Enabled)
					throw new InputException(Describe(view) + " is disabled");
				if (view.HasClick || view.HasTouch || view is CompoundButton || view is EditText)
				{
					if (view is EditText)
						view.RequestFocus();
					view.PerformClick();
					return;
				}
				if (view.Parent is AdapterView list)
				{
					list.PerformItemClick(list.IndexOfChild(view));
					return;
				}
			}
			throw new InputException(Describe(shown.View) + " takes no taps");
		}

		static void LongClick(Shown shown)
		{
			var pressed = AndParents(shown.View).FirstOrDefault(view => view.HasLongClick) ?? throw new InputException(Describe(shown.View) + " takes no long press");
			pressed.PerformLongClick();
		}

		/// <summary>Typing replaces the box's text, as one edit: focus first, then the text watchers and any filter.</summary>
		static void Type(Shown shown, string text)
		{
			var box = As<EditText>(shown, "an edit box");
			if (!box.Enabled)
				throw new InputException(Describe(box) + " is disabled");
			box.RequestFocus();
			box.Text = text;
		}

		/// <summary>Picks row N (or the row showing a text) of a list, spinner, drop-down or expandable list; sets a seek bar.</summary>
		static void Pick(Shown shown, string choice)
		{
			var view = shown.View;
			if (view is SeekBar seek)
			{
				if (!int.TryParse(choice, out var progress))
					throw new InputException("pick: a seek bar takes a number");
				seek.Progress = progress;
				return;
			}
			AdapterView list = view as AdapterView;
			if (view is AutoCompleteTextView box)
			{
				if (!box.IsPopupShowing)
					throw new InputException(Describe(box) + " shows no drop-down");
				list = box.DropDown;
			}
			if (list == null)
				throw new InputException(Describe(view) + " has no rows to pick");
			if (view is Spinner spinner)
			{
				// The spinner shows its selected row; its drop-down offers every row of the adapter.
				int count = spinner.Adapter?.Count ?? 0;
				if (!int.TryParse(choice, out var position))
					position = Enumerable.Range(0, count).FirstOrDefault(i => RowShows(spinner.Adapter.GetView(i, null, spinner), choice), -1);
				if (position < 0 || position >= count)
					throw new InputException("no row " + choice + " in " + Describe(view) + " (" + count + " rows)");
				spinner.SetSelection(position);
				return;
			}
			list.EnsureRows();
			int row;
			if (!int.TryParse(choice, out row))
			{
				row = Enumerable.Range(0, list.ChildCount).FirstOrDefault(i => RowShows(list.GetChildAt(i), choice), -1);
				if (row < 0)
					throw new InputException("no row of " + Describe(view) + " shows " + choice);
			}
			if (row < 0 || row >= list.ChildCount)
				throw new InputException(Describe(view) + " has " + list.ChildCount + " rows");
			if (view is AutoCompleteTextView completion)
				completion.PerformCompletion(row);
			else
				list.PerformItemClick(row);
		}

		/// <summary>Scrolls the scroll view at or around the target one screen down.</summary>
		static void Scroll(Shown shown)
		{
			var scroll = AndParents(shown.View).OfType<ScrollView>().FirstOrDefault()
				?? Walk(shown.View, 0).Select(s => s.View).OfType<ScrollView>().FirstOrDefault()
				?? throw new InputException(Describe(shown.View) + " does not scroll");
			scroll.SmoothScrollBy(0, 1280);
		}

		/// <summary>The view, then each parent up to its window's root (where a tap or scroll goes on to).</summary>
		static IEnumerable<View> AndParents(View view)
		{
			for (; view != null; view = view.Parent as View)
				yield return view;
		}

		static string Describe(View view) => view.GetType().Name + (IdName(view) is string name ? " " + name : "");
	}
}
