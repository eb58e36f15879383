/*
 * Code-behind for an editable list of hotkey bindings whose collection is supplied through a
 * bindable property. Add appends a binding named after the last one, and Remove drops the last
 * binding but never the only one. Each command, as well as replacing the collection, re-evaluates
 * the enabled state of both commands. The remaining handlers keep number text boxes digit-only and
 * fall back to 0 when a box is left blank.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.Services;
using UserControl = System.Windows.Controls.UserControl;

namespace TelreRex.Client.Views
{
	/// <summary>
	/// Interaction logic for HotKeysBindingsListView.xaml
	/// </summary>
	public partial class HotKeysBindingsListView : UserControl
	{
		/// <summary>
		/// Matches any run of non-digit characters, so IsMatch is true for text containing at least
		/// one character other than 0-9. For example, "12a" matches and "42" does not.
		/// </summary>
		private static readonly Regex RegexNumbers = new("[^0-9]+");
		public static readonly System.Windows.DependencyProperty LocalizedNameProperty =
			System.Windows.DependencyProperty.Register(nameof(LocalizedName), typeof(string),
				typeof(HotKeysBindingsListView),
				new System.Windows.FrameworkPropertyMetadata("$unknown"));
		
		public static readonly System.Windows.DependencyProperty HotKeysBindingsProperty =
			System.Windows.DependencyProperty.Register(nameof(HotKeysBindings), typeof(ObservableCollection<HotKeyBinding>),
				typeof(HotKeysBindingsListView),
				new System.Windows.PropertyMetadata(null, HotKeysBindingsPropertyChanged));

		public static readonly System.Windows.DependencyProperty HotKeyInputProviderProperty =
			System.Windows.DependencyProperty.Register(nameof(HotKeyInputProvider), typeof(IHotKeysInputProvider), typeof(HotKeysBindingsListView),
				new System.Windows.PropertyMetadata());

		public IHotKeysInputProvider HotKeyInputProvider
		{
			get => (IHotKeysInputProvider)GetValue(HotKeyInputProviderProperty);
			set => SetValue(HotKeyInputProviderProperty, value);
		}

		public HotKeysBindingsListView()
		{
			AddCommand = new Command(ExecuteAddCommand, CanExecuteAddCommand);
			RemoveCommand = new Command(ExecuteRemoveCommand, CanExecuteRemoveCommand);
			InitializeComponent();
		}

		public string LocalizedName
		{
			get => (string)GetValue(LocalizedNameProperty);
			set => SetValue(LocalizedNameProperty, value);
		}

		public ObservableCollection<HotKeyBinding> HotKeysBindings
		{
			get => (ObservableCollection<HotKeyBinding>)GetValue(HotKeysBindingsProperty);
			set => SetValue(HotKeysBindingsProperty, value);
		}

		public Command AddCommand { get; }
		public Command RemoveCommand { get; }

		private void ExecuteAddCommand()
		{
			string commandName = GetCommandName();
			HotKeyBinding newBinding = new HotKeyBinding() { CommandName = commandName };
			HotKeysBindings.Add(newBinding);
			
			// Raising both notifications after the change lets bound buttons re-read CanExecute.
			// The collection's own change events are not observed here, so only these commands and
			// replacing the collection refresh the states.
			RemoveCommand.RaiseCanExecuteChanged();
			AddCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Continues the numbering of the last binding: if the last name is the PtzMoveToPreset
		/// value followed by 3, the result is that value followed by 4. If the last name has
		/// another prefix or a non-numeric suffix, the first binding's name is reused. With an
		/// empty list the result is the prefix followed by 1.
		/// </summary>
		private string GetCommandName()
		{
			string defCommandName = HotKeys.PtzMoveToPreset;
			string commandName = null;
			HotKeyBinding lastOrDefault = HotKeysBindings.LastOrDefault();
			if (lastOrDefault != null)
			{
				if (lastOrDefault.CommandName.StartsWith(defCommandName))
				{
					if (int.TryParse(lastOrDefault.CommandName.Substring(defCommandName.Length), out int index))
					{
						int newIndex = index + 1;
						commandName = defCommandName + newIndex;
					}
				}
			}

			if (commandName == null)
			{
				string? firstHotKey = HotKeysBindings.FirstOrDefault()?.CommandName;
				// Reached with a null value when the list is empty or the first binding has no
				// name.
				firstHotKey ??= (defCommandName + 1);

				commandName = firstHotKey;
			}

			return commandName;
		}

		private void ExecuteRemoveCommand()
		{
			if (HotKeysBindings != null && HotKeysBindings.Count > 0)
			{
				// Always removes the most recently added binding, never one chosen by the user.
				HotKeysBindings.RemoveAt(HotKeysBindings.Count - 1);
			}

			RemoveCommand.RaiseCanExecuteChanged();
			AddCommand.RaiseCanExecuteChanged();
		}

		private bool CanExecuteAddCommand()
		{
			// Adding is allowed whenever a collection is bound, including an empty one; a null
			// collection keeps the add button disabled.
			return HotKeysBindings != null;
		}

		private bool CanExecuteRemoveCommand()
		{
			// Requires at least two bindings, so removing through the command always leaves one. A
			// null collection gives a null count, and the comparison is then false.
			return HotKeysBindings?.Count > 1;
		}

		private static void HotKeysBindingsPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			HotKeysBindingsListView thisView = (HotKeysBindingsListView)d;
			// Runs when the whole collection is replaced, including when it is set to null, so the
			// buttons follow the new collection's count.
			thisView.RemoveCommand.RaiseCanExecuteChanged();
			thisView.AddCommand.RaiseCanExecuteChanged();
		}

		private void NumberTextBox_OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			e.Handled = RegexNumbers.IsMatch(e.Text);
		}

		private void DataObject_OnPasting(object sender, System.Windows.DataObjectPastingEventArgs e)
		{
			// Only string data can be pasted, and only when every character is a digit. Any other
			// data format is cancelled.
			if (e.DataObject.GetDataPresent(typeof(System.String)))
			{
				if (e.DataObject.GetData(typeof(System.String)) is string text && RegexNumbers.IsMatch(text))
				{
					e.CancelCommand();
				}
			}
			else
			{
				e.CancelCommand();
			}
		}

		private void UIElement_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			System.Windows.Controls.TextBox textBox = (System.Windows.Controls.TextBox)sender;
			// A box left empty or holding only whitespace is set to 0 when it loses focus, so it
			// never stays blank after focus moves away.
			if (string.IsNullOrWhiteSpace(textBox.Text))
			{
				textBox.Text = "0";
			}
		}
	}
}
