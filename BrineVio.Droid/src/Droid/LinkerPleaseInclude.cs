/*
 * References events, property accessors and constructors of Android widgets, MvvmCross binding and
 * navigation types, ICommand, change notifications and Console colours. Because the class is
 * marked Preserve, these references keep members that bindings reach only through reflection. The
 * method bodies only subscribe handlers or read and write values, and they discard every result.
 */
using Android.Widget;
using Android.App;
using Android.Views;
using System.ComponentModel;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using MvvmCross.IoC;

namespace BrineVio.Droid
{
#pragma warning disable
    [Preserve(AllMembers = true)]
	public class LinkerPleaseInclude
	{
		public void Include(Button button)
		{
			// Appending an empty string reads and writes Text without changing it, which touches
			// both accessors.
			button.Click += (s, e) => button.Text = button.Text + "";
		}

		public void Include(CheckBox checkBox)
		{
			// Toggling inside the handler references the CheckedChange event together with the
			// Checked getter and setter.
			checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
		}

		public void Include(Switch @switch)
		{
			@switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
		}

	  	public void Include(View view)
		{
			view.Click += (s, e) => view.ContentDescription = view.ContentDescription + "";
		}

		public void Include(TextView text)
		{
			text.AfterTextChanged += (sender, args) => text.Text = text.Text + "";
			text.Hint = text.Hint + "";
		}

		public void Include(CheckedTextView text)
		{
			text.AfterTextChanged += (sender, args) => text.Text = text.Text + "";
			text.Hint = text.Hint + "";
		}

		public void Include(CompoundButton cb)
		{
			cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
		}

		public void Include(SeekBar sb)
		{
			// Adding one touches both the getter and the setter of Progress, alongside the
			// ProgressChanged event.
			sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
		}

		public void Include(RadioGroup radioGroup)
		{
			radioGroup.CheckedChange += (sender, args) => radioGroup.Check(args.CheckedId);
		}

		public void Include(RadioButton radioButton)
		{
			radioButton.CheckedChange += (sender, args) => radioButton.Checked = args.IsChecked;
		}

		public void Include(RatingBar ratingBar)
		{
			ratingBar.RatingBarChange += (sender, args) => ratingBar.Rating = 0 + ratingBar.Rating;
		}

		public void Include(Activity act)
		{
			act.Title = act.Title + "";
		}

		public void Include(System.Collections.Specialized.INotifyCollectionChanged changed)
		{
			changed.CollectionChanged += (s, e) =>
				{
					// Reads each NotifyCollectionChangedEventArgs property that a collection
					// binding may inspect.
					var test = string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
				};
		}

		public void Include(ICommand command)
		{
			// Touches CanExecuteChanged, CanExecute and Execute, the three ICommand members that
			// command bindings call.
			command.CanExecuteChanged += (s, ev) => { if (command.CanExecute(null)) command.Execute(null); };
		}

		public void Include(MvxPropertyInjector injector)
		{
			// Constructs the injector so that its parameterless constructor is referenced; the
			// incoming argument is overwritten.
			injector = new MvxPropertyInjector();
		}

		public void Include(INotifyPropertyChanged changed)
		{
			changed.PropertyChanged += (sender, e) =>
				{
					var test = e.PropertyName;
				};
		}

		public void Include(MvxTaskBasedBindingContext context)
		{
			context.Dispose();
			// Covers both Dispose and the parameterless constructor of the binding context.
			using (var context2 = new MvxTaskBasedBindingContext())
			{

			}
		}

		public void Include(MvxNavigationService service, IMvxViewModelLoader loader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider ioCProvider)
		{
			// References the three-argument MvxNavigationService constructor; the instance is
			// discarded.
			new MvxNavigationService(loader, viewDispatcher, ioCProvider);
		}

		public void Include(System.ConsoleColor color)
		{
			System.Console.Write("");
			System.Console.WriteLine("");
			var temp = System.Console.ForegroundColor;
			// Each assignment references the ForegroundColor setter with a different ConsoleColor
			// value.
			System.Console.ForegroundColor = System.ConsoleColor.Red;
			System.Console.ForegroundColor = System.ConsoleColor.Yellow;
			System.Console.ForegroundColor = System.ConsoleColor.Magenta;
			System.Console.ForegroundColor = System.ConsoleColor.White;
			System.Console.ForegroundColor = System.ConsoleColor.Gray;
			System.Console.ForegroundColor = System.ConsoleColor.DarkGray;
		}
	}
}
