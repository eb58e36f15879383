/*
 * View model for a yes/no confirmation dialog: it shows the header and question taken from a
 * DialogParameter, and its modify step always reports true.
 */
using TelreRex.EventFeed.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.Common.ViewModels;

public class ConfirmDialogViewModel : EditorViewModel<bool, bool>
{
    public string Question { get; }

    public string Header { get; }

    public ConfirmDialogViewModel(DialogParameter parameter)
    {
        // DialogParameter already rejects a null title or question, so this check covers the only
        // remaining null.
        if (parameter == null)
            throw new ArgumentNullException(nameof(parameter));

        Question = parameter.Question;
        Header = parameter.Title;
    }

    protected override bool GetParameter()
    {
        // ModifyCoreAsync ignores its boolean input, so this fixed false does not change the
        // result.
        return false;
    }

    protected override Task<bool> ModifyCoreAsync(bool parameter, CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }

}
