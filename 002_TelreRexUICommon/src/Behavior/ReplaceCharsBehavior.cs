/*
 * Rewrites a text box's content as the user types: the text is upper-cased, then each Cyrillic
 * letter in the table is swapped for its Latin look-alike. For example, "ха1" becomes "ХА1" and
 * then "XA1".
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class ReplaceCharsBehavior : Behavior<TextBox>
{
	private Dictionary<char, char> ReplaceChars { get; } = new()
	{
		['А'] = 'A',
		['В'] = 'B',
		['Х'] = 'X',
		['У'] = 'Y',
		['Н'] = 'H',
		['К'] = 'K',
		['С'] = 'C',
		['М'] = 'M',
		['Т'] = 'T',
		['Р'] = 'P',
		['О'] = 'O',
		['Е'] = 'E'
	};

	protected override void OnAttached()
	{
		base.OnAttached();
		if (this.AssociatedObject != null)
		{
			this.AssociatedObject.TextChanged += OnTextChanged;
		}
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		if (this.AssociatedObject != null)
		{
			this.AssociatedObject.TextChanged -= OnTextChanged;
		}
	}

	private void OnTextChanged(object sender, TextChangedEventArgs e)
	{
		if (sender is TextBox textBox)
		{
			var position = textBox.CaretIndex;
			var replaced = Replace(textBox.Text);
			// Assigning `Text` here raises `TextChanged` again. That second pass finds nothing
			// left to change.
			textBox.Text = replaced;
			// Setting `Text` moves the caret, so the saved index is put back. Every replacement
			// swaps one character for one, so the text length and the index stay matched.
			textBox.CaretIndex = position;
		}
	}

	private string Replace(string number)
	{
		var numberStr = number.ToUpperInvariant();
		return ReplaceChars.Aggregate(numberStr, (current, value) => current.Replace(value.Key, value.Value));
	}
}
