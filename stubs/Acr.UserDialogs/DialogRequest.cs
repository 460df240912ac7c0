// Stand-in for Acr.UserDialogs (not served here): the description of an open alert, confirm or action sheet
// that a platform presents, and through which the user's choice comes back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public enum DialogKind
    {
        Alert,
        Confirm,
        ActionSheet
    }

    public enum DialogButtonRole
    {
        Ok,
        Cancel,
        Destructive,
        Option
    }

    public sealed class DialogButton
    {
        internal DialogButton(string text, DialogButtonRole role, Action action)
        {
            Text = text;
            Role = role;
            Action = action;
        }

        public string Text { get; }
        public DialogButtonRole Role { get; }
        internal Action Action { get; }
    }

    /// <summary>
    /// One dialog while it is shown. Pressing a button closes it and runs that button's action;
    /// disposing it closes it without an action (the caller took the dialog away).
    /// </summary>
    public sealed class DialogRequest : IDisposable
    {
        internal DialogRequest(DialogKind kind, string title, string message, IEnumerable<DialogButton> buttons)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b.Text != null).ToList();
        }

        public DialogKind Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<DialogButton> Buttons { get; }
        public bool IsOpen { get; private set; } = true;

        /// <summary>The button the platform's back key stands for, if the dialog has one.</summary>
        public DialogButton CancelButton => Buttons.FirstOrDefault(b => b.Role == DialogButtonRole.Cancel);

        public event EventHandler Closed;

        public void Press(DialogButton button)
        {
            if (!Close())
                return;
            button.Action?.Invoke();
        }

        public void Press(string text) => Press(Buttons.First(b => b.Text == text));

        public void Dispose() => Close();

        bool Close()
        {
            lock (this)
            {
                if (!IsOpen)
                    return false;
                IsOpen = false;
            }
            Closed?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
