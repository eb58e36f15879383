/*
 * An immutable title and question for a confirmation dialog.
 */
using System;

namespace TelreRex.EventFeed.Common.ViewModels;

public class DialogParameter
{
    public string Title { get; }

    public string Question { get; }

    public DialogParameter (string title, string question)
    {
        // Null is rejected for either value, so both properties are never null.
        Title = title ?? throw new ArgumentNullException(nameof(title));
        Question = question ?? throw new ArgumentNullException(nameof(question));
    }
}
