// Stand-in for Mono.Android's Android.Content.IDialogInterface, its listener interfaces and DialogClickEventArgs.
using System;

namespace Android.Content
{
	public interface IDialogInterface
	{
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

	/// <summary>A press of a dialog's button.</summary>
	public class DialogClickEventArgs : EventArgs
	{
	}
}
