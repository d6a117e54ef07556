// Stand-in for Mono.Android's Android.Widget.TextView, EditText, Button, CompoundButton and CheckBox: text (with its
// spans kept only as plain text), hint, size, IME action, and the text-changed, editor-action and checked-change
// events Android raises when text is set, the keyboard's action key is pressed or a box is ticked.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidDevice;
using Java.Lang;

namespace Android.Widget
{
	public class TextView : View
	{
		string text = "";
		float textSize = 14 * 2f;

		public TextView(Context context) : base(context) { }

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public string Text
		{
			get => text;
			set => ChangeText(value ?? "");
		}

		public string Hint { get; set; }

		public float TextSize => textSize;

		public int LineHeight => (int)(textSize * 1.2f);

		public int LineCount => text.Split('\n').Length;

		public GravityFlags Gravity { get; set; }

		public IMovementMethod MovementMethod { get; set; }

		public ImeAction ImeOptions { get; set; }

		internal string ImeActionLabel { get; private set; }

		internal ImeAction ImeActionId { get; private set; }

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public void SetText(string text, BufferType type) => Text = text;

		public void SetText(ICharSequence text, BufferType type) => Text = text?.ToString();

		public void Append(string text) => Text = this.text + text;

		public void Append(ICharSequence text) => Text = this.text + text;

		public void SetTextSize(ComplexUnitType unit, float size) => textSize = unit == ComplexUnitType.Px ? size : size * 2f;

		public void SetTextColor(Color color) { }

		public void SetTypeface(Typeface tf, TypefaceStyle style) { }

		public void SetImeActionLabel(string label, ImeAction actionId)
		{
			ImeActionLabel = label;
			ImeActionId = actionId;
		}

		/// <summary>Sets the text as Android's setText does: watchers see before, on and after, at once.</summary>
		internal virtual void ChangeText(string value)
		{
			var old = text;
			BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new CharSequence(old), 0));
			text = value;
			TextChanged?.Invoke(this, new TextChangedEventArgs(new CharSequence(value), 0));
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
			Device.RequestLayout();
		}

		/// <summary>The keyboard's action key: the IME sends the label's action id, else the editor's IME option.</summary>
		internal void PerformEditorAction()
		{
			var actionId = ImeActionLabel != null ? ImeActionId : ImeOptions != ImeAction.Unspecified ? ImeOptions : ImeAction.Done;
			EditorAction?.Invoke(this, new EditorActionEventArgs(actionId));
		}

		public enum BufferType
		{
			Normal = 0,
			Spannable = 1
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }

			public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		/// <summary>Moves the cursor (nothing is drawn); out of the text's bounds it throws, as Android does.</summary>
		public void SetSelection(int index)
		{
			if (index < 0 || index > Text.Length)
				throw new IndexOutOfBoundsException("setSelection(" + index + ") out of bounds for length " + Text.Length);
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }

		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;
		IOnCheckedChangeListener listener;

		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				listener?.OnCheckedChanged(this, value);
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => this.listener = listener;

		/// <summary>A tap toggles the box, then the click listeners run.</summary>
		internal override void PerformClick()
		{
			Checked = !Checked;
			base.PerformClick();
		}

		public interface IOnCheckedChangeListener
		{
			void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start)
		{
			Text = text;
			Start = start;
		}

		/// <summary>The whole text (its ToString gives it).</summary>
		public IEnumerable<char> Text { get; }

		public int Start { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
	}
}
