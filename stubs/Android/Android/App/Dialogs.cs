// Stand-in for Mono.Android's Android.App.Dialog, AlertDialog (with its Builder) and ProgressDialog: a shown dialog
// is on the device's screen with its title, message, content view and buttons; pressing a button calls its handler
// with the dialog as sender and then dismisses it, as Android does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidDevice;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		IDialogInterfaceOnCancelListener cancelListener;
		bool hidden;

		public Dialog(Context context)
		{
			Context = context;
			Root = new FrameLayout(context) { Host = this };
		}

		public Context Context { get; }

		/// <summary>Holds the dialog's content view, so FindViewById searches it.</summary>
		internal FrameLayout Root { get; }

		internal string TitleText { get; private set; }

		internal bool IsCancelable { get; private set; } = true;

		internal bool IsShowing { get; private set; }

		internal bool IsVisible => IsShowing && !hidden;

		public event EventHandler DismissEvent;

		public void SetTitle(string title) => TitleText = title;

		public void SetCancelable(bool flag) => IsCancelable = flag;

		public void SetCanceledOnTouchOutside(bool cancel) { }

		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;

		internal void SetContentView(View view)
		{
			Root.RemoveAllViews();
			Root.AddView(view);
		}

		public View FindViewById(int id) => Root.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		/// <summary>Puts the dialog on screen; like Android, only an activity can show one.</summary>
		public virtual void Show()
		{
			if (!(Context is Activity))
				throw new WindowManagerBadTokenException("Unable to add window -- token null is not for an application");
			hidden = false;
			if (!IsShowing)
			{
				IsShowing = true;
				lock (Device.Dialogs)
					Device.Dialogs.Add(this);
			}
			Device.RequestLayout();
		}

		public void Hide() => hidden = true;

		/// <summary>Takes the dialog off screen; DismissEvent follows on the main thread, as Android posts it.</summary>
		public void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			lock (Device.Dialogs)
				Device.Dialogs.Remove(this);
			Device.Ui.Enqueue(() => DismissEvent?.Invoke(this, EventArgs.Empty));
		}

		public void Cancel()
		{
			Device.Ui.Enqueue(() =>
			{
				cancelListener?.OnCancel(this);
			});
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		internal readonly SortedDictionary<int, (string Label, EventHandler<DialogClickEventArgs> Handler)> Buttons =
			new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

		protected internal AlertDialog(Context context) : base(context) { }

		internal string MessageText { get; private set; }

		internal View CustomTitle { get; private set; }

		public void SetMessage(string message) => MessageText = message;

		public void SetIcon(int iconId) { }

		public void SetView(View view) => SetContentView(view);

		public void SetCustomTitle(View customTitleView) => CustomTitle = customTitleView;

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[-1] = (text, handler);

		public void SetButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler) => Buttons[-1] = (text.ToString(), handler);

		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[-2] = (text, handler);

		/// <summary>A button press: the handler runs with this dialog as sender, then the dialog closes.</summary>
		internal void Press(int which)
		{
			Buttons[which].Handler?.Invoke(this, new DialogClickEventArgs());
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context) { dialog = new AlertDialog(context); }

			public Builder SetView(View view)
			{
				dialog.SetView(view);
				return this;
			}

			/// <summary>A dialog with what was set so far (each call gives a new one that starts from it).</summary>
			public AlertDialog Create()
			{
				var created = new AlertDialog(dialog.Context);
				created.SetTitle(dialog.TitleText);
				created.SetMessage(dialog.MessageText);
				created.SetCancelable(dialog.IsCancelable);
				if (dialog.Root.ChildCount > 0)
				{
					var view = dialog.Root.GetChildAt(0);
					dialog.Root.RemoveView(view);
					created.SetView(view);
				}
				foreach (var button in dialog.Buttons)
					created.Buttons[button.Key] = button.Value;
				return created;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		internal ProgressDialogStyle Style { get; private set; }

		public bool Indeterminate { get; set; }

		public int Progress { get; set; }

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) => Show(context, title, message, indeterminate, false);

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var dialog = new ProgressDialog(context);
			dialog.SetTitle(title);
			dialog.SetMessage(message);
			dialog.Indeterminate = indeterminate;
			dialog.SetCancelable(cancelable);
			dialog.Show();
			return dialog;
		}

		public void SetProgressStyle(ProgressDialogStyle style) => Style = style;

		public void SetProgressNumberFormat(string format) { }

		public void SetProgressPercentFormat(Java.Text.NumberFormat format) { }
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1
	}
}

namespace Android.Views
{
	/// <summary>WindowManager.BadTokenException: a window shown without an activity's token.</summary>
	public class WindowManagerBadTokenException : Java.Lang.RuntimeException
	{
		public WindowManagerBadTokenException(string message) : base(message) { }
	}
}
