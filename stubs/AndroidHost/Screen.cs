// Stand-in for the phone's screen (Android is not available here): prints what the activity's window and the
// open dialogs show, as numbered lines read from the native views the renderers made (labels, entries,
// buttons, switches and check boxes, list and collection rows (a list's header as what it holds;
// once a list is scrolled, its first row in view is marked), the app bar and its items, popups, toasts),
// and what the stand-in devices did (intents started, notifications posted). The numbers are what the
// commands (Commands.cs) refer to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidHost
{
    /// <summary>One numbered line: the native view it shows, or a dialog's button or list item.</summary>
    sealed class Line
    {
        public string Kind;        // label, entry, button, toggle, row, tap, view, option
        public AView View;
        public Dialog Dialog;      // set for the lines of an open dialog
        public int Item = -1;      // an alert's list item
    }

    sealed class Screen
    {
        readonly Activity _activity;
        readonly List<string> _done = new List<string>();
        readonly StringBuilder _text = new StringBuilder();
        List<Line> _lines = new List<Line>();

        public Screen(Activity activity)
        {
            _activity = activity;
            Intent.ActivityStarted += (s, intent) => _done.Add("intent started: " + Describe(intent));
        }

        /// <summary>The lines of the screen printed last, numbered from 1.</summary>
        public IReadOnlyList<Line> Lines => _lines;

        FormsPlatform Platform => (_activity as FormsAppCompatActivity)?.FormsPlatform;

        ViewGroup Decor => (ViewGroup)_activity.Window.DecorView;

        /// <summary>What makes a different screen: the pages shown, dialogs, popups, toasts, device events.</summary>
        public string Key()
        {
            var key = new StringBuilder();
            foreach (Page page in Platform?.ShownPages ?? new List<Page>())
                key.Append(RuntimeHelpers.GetHashCode(page)).Append(',');
            foreach (Dialog dialog in Dialog.Showing)
                key.Append('d').Append(RuntimeHelpers.GetHashCode(dialog));
            for (int i = 0; i < Decor.ChildCount; i++)
                key.Append('v').Append(RuntimeHelpers.GetHashCode(Decor.GetChildAt(i)));
            foreach (var notification in Notifications())
                key.Append('n').Append(notification);
            return key.Append('e').Append(_done.Count).ToString();
        }

        public string Render()
        {
            _lines = new List<Line>();
            _text.Clear();

            Page page = Platform?.TopPage;
            while (page is NavigationPage || page is FlyoutPage)
                page = page is NavigationPage navigation ? navigation.CurrentPage : ((FlyoutPage)page).Detail;
            bool menuOpen = Platform?.ShownPages.OfType<FlyoutPage>().Any(f => f.IsPresented) == true;
            Heading("== " + (string.IsNullOrWhiteSpace(page?.Title) ? "" : page.Title.Trim() + " ") + "(" + page?.GetType().Name + ")"
                + (menuOpen ? " menu open" : "") + " ==");

            Walk(Decor, "");

            foreach (Dialog dialog in Dialog.Showing)
            {
                Heading("-- dialog" + (string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title) + " --");
                if (dialog is AlertDialog alert)
                {
                    foreach (string message in (alert.Message ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries))
                        Heading("   " + message.Trim());
                    string[] items = alert.Content.Items ?? new string[0];
                    for (int i = 0; i < items.Length; i++)
                        Add("option: " + Clean(items[i]), new Line { Kind = "option", Dialog = dialog, Item = i });
                    foreach (DialogButtonType which in new[] { DialogButtonType.Positive, DialogButtonType.Neutral, DialogButtonType.Negative })
                    {
                        Android.Widget.Button button = alert.GetButton((int)which);
                        if (button != null)
                            Add("button: " + Clean(button.Text), new Line { Kind = "button", View = button, Dialog = dialog });
                    }
                }
                int before = _lines.Count;
                Walk(dialog.Window.DecorView, "");
                for (int i = before; i < _lines.Count; i++)
                    _lines[i].Dialog = dialog;
            }

            foreach (string notification in Notifications())
                Heading("notification: " + notification);
            foreach (string done in _done)
                Heading(done);
            _done.Clear();
            return _text.ToString();
        }

        void Heading(string text) => _text.Append("     ").AppendLine(text);

        void Add(string text, Line line)
        {
            _lines.Add(line);
            _text.Append(_lines.Count.ToString().PadLeft(3)).Append("  ").AppendLine(text);
        }

        void Add(string indent, string text, string kind, AView view) => Add(indent + text, new Line { Kind = kind, View = view });

        /// <summary>Prints a native view and what it holds; views that are not visible are left out.</summary>
        void Walk(AView view, string indent)
        {
            if (view.Visibility != ViewStates.Visible)
                return;

            switch (view)
            {
                case EditText entry:
                    Add(indent, "entry: " + EntryText(entry) + Disabled(entry), "entry", entry);
                    return;
                case CompoundButton toggle:
                    Add(indent, (toggle is Android.Widget.Switch ? "switch " : "check ") + (toggle.Checked ? "[x]" : "[ ]")
                        + (string.IsNullOrEmpty(toggle.Text) ? "" : " " + Clean(toggle.Text)) + Disabled(toggle), "toggle", toggle);
                    return;
                case Android.Widget.Button button:
                    Add(indent, "button: " + (string.IsNullOrWhiteSpace(button.Text) ? "(no text)" : Clean(button.Text)) + (button.Selected ? " (selected)" : "") + Disabled(button), "button", button);
                    return;
                case TextView label:
                    if (!string.IsNullOrWhiteSpace(label.Text))
                        Add(indent, (label.Parent is Toolbar ? "bar: " : label.Parent == Decor ? "toast: " : "label: ") + Clean(label.Text), "label", label);
                    return;
                case Android.Widget.ProgressBar _:
                    Add(indent, "(busy)", "view", view);
                    return;
                case ImageView _:
                    return;
                case AdapterView _:
                case RecyclerView _:
                    var list = (ViewGroup)view;
                    Heading(indent + "list" + (list.Parent is SwipeRefreshLayout refresh && refresh.Refreshing ? " (refreshing)" : "")
                        + (list.ChildCount == 0 ? ": empty" : ":"));
                    int headers = (list as Android.Widget.ListView)?.HeaderViewsCount ?? 0;
                    bool top = list.ScrollY > 0;
                    for (int i = 0; i < list.ChildCount; i++)
                    {
                        AView row = list.GetChildAt(i);
                        if (row.Visibility != ViewStates.Visible)
                            continue;
                        if (i < headers)
                        {
                            // A list's header shows what it holds, not a row to select.
                            Walk(row, indent + "  ");
                            continue;
                        }
                        // Scrolled down, the first row in view is marked.
                        string inView = top && row.Bottom > list.ScrollY ? " (top of view)" : "";
                        top &= inView == "";
                        Add(indent + "  ", "row: " + string.Join(" | ", Texts(row, false)) + inView, "row", row);
                        if (row is ViewGroup cells)
                            WalkInputs(cells, indent + "    ");
                    }
                    return;
                case ViewGroup group when group.Clickable:
                    Add(indent, "tap: " + TapText(group) + Disabled(group), "tap", group);
                    WalkInputs(group, indent + "  ");
                    return;
                case ViewGroup group when group.ChildCount == 0 && group.Parent is IVisualElementRenderer && !(group is IVisualElementRenderer):
                    goto default;  // a renderer's native view that draws itself (PDF viewer)
                case ViewGroup group:
                    if (group.Parent == Decor && group is IVisualElementRenderer renderer && renderer.Element is Page popup)
                    {
                        Heading(indent + "-- popup" + (string.IsNullOrWhiteSpace(popup.Title) ? "" : ": " + popup.Title) + " --");
                    }
                    // In reading order: top to bottom, then left to right.
                    foreach (AView child in Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OrderBy(c => c.Top).ThenBy(c => c.Left).ToList())
                        Walk(child, indent);
                    return;
                default:
                    // A view that draws itself (drawing canvas, signature pad, camera, PDF): its size is what `draw` needs.
                    float density = view.Resources.DisplayMetrics.Density;
                    Add(indent, "[" + view.GetType().Name + " " + (int)(view.Width / density) + "x" + (int)(view.Height / density) + "]", "view", view);
                    return;
            }
        }

        /// <summary>Inside a row or a tappable area: the things one can type into, press or toggle.</summary>
        void WalkInputs(ViewGroup group, string indent)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                AView child = group.GetChildAt(i);
                if (child.Visibility != ViewStates.Visible)
                    continue;
                if (child is Android.Widget.Button || child is EditText || child is AdapterView || child is RecyclerView || (child is ViewGroup && child.Clickable)
                    || (child is TextView && child.Clickable))
                    Walk(child, indent);
                else if (child is ViewGroup inner)
                    WalkInputs(inner, indent);
            }
        }

        /// <summary>
        /// What a tappable area shows: its texts, else the texts of the views it lies over (a transparent box
        /// over a row), else its icons.
        /// </summary>
        static string TapText(ViewGroup group)
        {
            List<string> texts = Texts(group, false).ToList();
            if (texts.Count == 0 && group.Parent is ViewGroup parent)
                texts = Enumerable.Range(0, parent.ChildCount).Select(parent.GetChildAt)
                    .Where(c => c != group && c.Left < group.Right && group.Left < c.Right && c.Top < group.Bottom && group.Top < c.Bottom)
                    .SelectMany(c => Texts(c, false)).ToList();
            if (texts.Count == 0)
                texts = Texts(group, true).ToList();
            return string.Join(" | ", texts);
        }

        /// <summary>The texts shown in a row or tappable area (icon glyphs only if asked for).</summary>
        static IEnumerable<string> Texts(AView view, bool icons)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            if (view is TextView text && !(view is Android.Widget.Button) && !string.IsNullOrWhiteSpace(text.Text) && (icons || !IsIcon(text.Text)))
                yield return view is EditText entry ? EntryText(entry) : Clean(text.Text);
            if (view is ImageView image && image.Drawable != null)
                yield return "[image]";
            if (view is ViewGroup group && !(view is AdapterView) && !(view is RecyclerView))
            {
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (string inner in Texts(group.GetChildAt(i), icons))
                        yield return inner;
            }
        }

        static bool IsIcon(string text) => text.Trim().All(c => c >= '\uE000' && c <= '\uF8FF');

        static string EntryText(EditText entry)
        {
            string text = entry.Text ?? "";
            if (text.Length == 0)
                return "(" + Clean(entry.Hint) + ")";
            bool password = (entry.InputType & InputTypes.TextVariationPassword) == InputTypes.TextVariationPassword;
            return password ? new string('*', text.Length) : "\"" + Clean(text) + "\"";
        }

        static string Disabled(AView view) => view.Enabled ? "" : " (disabled)";

        /// <summary>One line; icon-font glyphs (private use characters) are shown by their code.</summary>
        static string Clean(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            var clean = new StringBuilder();
            foreach (char c in text.Trim())
            {
                if (c >= '\uE000' && c <= '\uF8FF')
                    clean.Append("icon-").Append(((int)c).ToString("x"));
                else
                    clean.Append(c == '\n' || c == '\r' ? ' ' : c);
            }
            return clean.ToString();
        }

        IEnumerable<string> Notifications()
        {
            foreach (var active in NotificationManager.FromContext(_activity)?.GetActiveNotifications() ?? new Android.Service.Notification.StatusBarNotification[0])
                yield return active.Notification.Extras.GetString(Notification.ExtraTitle) + ": " + active.Notification.Extras.GetString(Notification.ExtraText);
        }

        /// <summary>An intent with its extras; an attached file is named with its size.</summary>
        static string Describe(Intent intent)
        {
            var text = new StringBuilder(intent.Action ?? "");
            if (intent.Type != null)
                text.Append(" type=").Append(intent.Type);
            if (intent.Data != null)
                text.Append(" data=").Append(intent.Data);
            foreach (string key in intent.Extras.KeySet())
            {
                object value = intent.Extras.Get(key);
                text.Append(' ').Append(key.Substring(key.LastIndexOf('.') + 1)).Append('=');
                if (value is Intent inner)
                    text.Append("{ ").Append(Describe(inner)).Append(" }");
                else if (value is string[] values)
                    text.Append('[').Append(string.Join(", ", values)).Append(']');
                else if (value is Android.Net.Uri uri)
                    text.Append(uri).Append(Attachment(uri));
                else
                    text.Append(value);
            }
            return text.ToString();
        }

        /// <summary>The size of the file a file or content URI (a file provider's /root/... path) stands for.</summary>
        static string Attachment(Android.Net.Uri uri)
        {
            string path = uri.Scheme == "content" ? uri.Path.Substring(Math.Max(0, uri.Path.IndexOf('/', 1))) : uri.Path;
            return uri.Scheme != "file" && uri.Scheme != "content" ? ""
                : System.IO.File.Exists(path) ? " (" + new System.IO.FileInfo(path).Length + " bytes)" : " (no such file)";
        }
    }
}
