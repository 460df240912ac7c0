// Stand-in for the phone's touch screen and keys (Android is not available here): the typed commands become
// touches on the native views of the numbered lines (through the activity's or dialog's window, as Android
// delivers them; hold keeps the finger down on a row past the long-press time), text typed into an EditText with
// its keyboard action, dialog choices, the back key and the device turned (rotate).
// A command the user gets wrong prints a short message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace AndroidHost
{
    sealed class Commands
    {
        public const string Help = "commands: tap N, type N text, select N, hold N, toggle N, draw N x,y x,y ..., choose N, back, rotate, show, wait S, quit";

        readonly Activity _activity;
        readonly Screen _screen;

        public Commands(Activity activity, Screen screen)
        {
            _activity = activity;
            _screen = screen;
        }

        /// <summary>Runs one command; true when the screen is to be printed after it.</summary>
        public bool Run(string command)
        {
            string[] words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return false;

            switch (words[0])
            {
                case "show":
                    return true;
                case "back":
                    Back();
                    return true;
                case "rotate":
                    return Rotate();
                case "wait":
                    if (words.Length < 2 || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                        return Fail("wait needs seconds, e.g. wait 2");
                    StandInLooper.Main.RunFor(TimeSpan.FromSeconds(seconds));
                    return true;
                case "tap":
                case "type":
                case "select":
                case "hold":
                case "toggle":
                case "draw":
                case "choose":
                    break;
                default:
                    return Fail("unknown command '" + words[0] + "'; " + Help);
            }

            if (words.Length < 2 || !int.TryParse(words[1], out int number))
                return Fail(words[0] + " needs the number of a line, e.g. " + words[0] + " 3");
            if (number < 1 || number > _screen.Lines.Count)
                return Fail("there is no line " + number + " (show prints the screen)");
            Line line = _screen.Lines[number - 1];
            string rest = words.Length > 2 ? words[2] : "";

            if (line.View != null && line.Dialog == null && !line.View.IsAttachedToWindow)
                return Fail("line " + number + " is no longer on the screen (show prints it again)");
            if (line.Dialog == null && Dialog.Showing.Count > 0)
                return Fail("a dialog is open: choose one of its lines, or back");
            if (line.Dialog != null && !line.Dialog.IsShowing)
                return Fail("that dialog is closed (show prints the screen)");

            switch (words[0])
            {
                case "type":
                    if (!(line.View is EditText entry))
                        return Fail("line " + number + " is not an entry");
                    if (!entry.Enabled)
                        return Fail("line " + number + " is disabled");
                    Tap(entry);
                    entry.Text = rest;
                    entry.OnEditorAction(entry.ImeOptions);
                    return true;
                case "select":
                    if (line.Kind != "row")
                        return Fail("line " + number + " is not a list row");
                    ScrollIntoList(line.View);
                    Tap(line.View);
                    return true;
                case "hold":
                    if (line.Kind != "row")
                        return Fail("line " + number + " is not a list row");
                    ScrollIntoList(line.View);
                    Touch(line.View, new List<(float, float)> { (line.View.Width / 2f, line.View.Height / 2f) }, 2 * ViewConfiguration.LongPressTimeout);
                    return true;
                case "toggle":
                    if (line.Kind != "toggle")
                        return Fail("line " + number + " is not a switch or check box");
                    Tap(line.View);
                    return true;
                case "choose":
                    if (line.Dialog == null)
                        return Fail("line " + number + " is not a dialog option");
                    break;
                case "draw":
                    if (line.View == null)
                        return Fail("line " + number + " is not a view");
                    List<(float X, float Y)> points = Points(rest);
                    if (points == null)
                        return Fail("draw needs points in dp from the view's top left, e.g. draw " + number + " 10,10 60,40 120,20");
                    float density = line.View.Resources.DisplayMetrics.Density;
                    Touch(line.View, points.Select(p => (p.X * density, p.Y * density)).ToList());
                    return true;
            }

            // tap and choose
            if (line.Item >= 0)
                ((AlertDialog)line.Dialog).ClickItem(line.Item);
            else if (line.Dialog is AlertDialog && line.View is Android.Widget.Button button && button.Parent == null)
                button.PerformClick();
            else if (line.View != null)
                Tap(line.View);
            return true;
        }

        static bool Fail(string message)
        {
            Console.WriteLine("? " + message);
            return false;
        }

        static List<(float X, float Y)> Points(string text)
        {
            var points = new List<(float, float)>();
            foreach (string point in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = point.Split(',');
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                    return null;
                points.Add((x, y));
            }
            return points.Count > 0 ? points : null;
        }

        /// <summary>The back key: to the top dialog, else to the activity.</summary>
        void Back()
        {
            Dialog top = Dialog.Showing.LastOrDefault();
            if (top != null)
                top.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
            else
                _activity.OnBackPressed();
        }

        /// <summary>
        /// The user turns the device: the screen's width and height swap and its orientation changes; the
        /// application hears of it, the activity too if its ConfigurationChanges attribute takes the change
        /// (else Android would make the activity anew, which this stand-in does not), and the window is laid
        /// out again at the new size.
        /// </summary>
        bool Rotate()
        {
            ConfigChanges handled = _activity.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges ?? 0;
            if ((handled & (ConfigChanges.Orientation | ConfigChanges.ScreenSize)) != (ConfigChanges.Orientation | ConfigChanges.ScreenSize))
                return Fail("the activity does not take orientation changes itself (ConfigurationChanges); Android would make it anew");
            DisplayMetrics metrics = _activity.Resources.DisplayMetrics;
            (metrics.WidthPixels, metrics.HeightPixels) = (metrics.HeightPixels, metrics.WidthPixels);
            Android.Content.Res.Configuration configuration = _activity.Resources.Configuration;
            configuration.Orientation = metrics.HeightPixels >= metrics.WidthPixels ? Android.Content.Res.Orientation.Portrait : Android.Content.Res.Orientation.Landscape;
            _activity.Application.OnConfigurationChanged(configuration);
            _activity.OnConfigurationChanged(configuration);
            _activity.Window.PerformLayout();
            return true;
        }

        /// <summary>A list scrolls so that the row can be touched.</summary>
        static void ScrollIntoList(AView row)
        {
            if (row.Parent is AView list && (row.Top - list.ScrollY < 0 || row.Bottom - list.ScrollY > list.Height))
                list.ScrollY = Math.Max(0, row.Top);
        }

        void Tap(AView view) => Touch(view, new List<(float, float)> { (view.Width / 2f, view.Height / 2f) });

        /// <summary>
        /// A touch stream (down, moves, up) at points in the view's own pixels. It enters where Android would
        /// deliver it: at the window, through the views above the target, as far up as the first point lies
        /// inside them (a view scrolled out of its parent gets the touch itself). A hold keeps the finger down at the
        /// first point that many milliseconds while the app runs.
        /// </summary>
        void Touch(AView target, List<(float X, float Y)> points, int hold = 0)
        {
            AView entry = target;
            float dx = 0, dy = 0;
            while (entry.Parent is AView parent)
            {
                float x = points[0].X + dx + entry.Left - parent.ScrollX;
                float y = points[0].Y + dy + entry.Top - parent.ScrollY;
                if (x < 0 || y < 0 || x >= parent.Width || y >= parent.Height)
                    break;
                dx += entry.Left - parent.ScrollX;
                dy += entry.Top - parent.ScrollY;
                entry = parent;
            }

            Func<MotionEvent, bool> dispatch = entry.DispatchTouchEvent;
            if (entry == _activity.Window.DecorView)
                dispatch = _activity.DispatchTouchEvent;
            else if (Dialog.Showing.FirstOrDefault(d => d.Window.DecorView == entry) is Dialog dialog)
                dispatch = dialog.Window.SuperDispatchTouchEvent;

            long down = SystemClock.UptimeMillis();
            for (int i = 0; i <= points.Count; i++)
            {
                MotionEventActions action = i == 0 ? MotionEventActions.Down : i == points.Count ? MotionEventActions.Up : MotionEventActions.Move;
                (float x, float y) = points[Math.Min(i, points.Count - 1)];
                dispatch(MotionEvent.Obtain(down, down + i * 16 + (i > 0 ? hold : 0), action, x + dx, y + dy, 0));
                if (i == 0 && hold > 0)
                    StandInLooper.Main.RunFor(TimeSpan.FromMilliseconds(hold));
            }
        }
    }
}
