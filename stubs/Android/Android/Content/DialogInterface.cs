// Stand-in for Mono.Android's Android.Content.IDialogInterface, its listener interfaces and DialogClickEventArgs.
using System;

namespace Android.Content
{
	public interface IDialogInterface
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnCancelListener
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnClickListener
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	/// <summary>Which button of a dialog was pressed (DialogInterface.BUTTON_POSITIVE -1, NEGATIVE -2, NEUTRAL -3).</summary>
	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }

		public int Which { get; }
	}
}
