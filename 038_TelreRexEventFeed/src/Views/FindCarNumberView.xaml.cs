using System.Windows;
using Catel.Windows.Controls;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed.Views;

public partial class FindCarNumberView : UserControl
{
    /// <summary>
    /// Derives from Catel's UserControl; this code loads the markup and hands text pasted into the
    /// number box to the view model.
    /// </summary>
    public FindCarNumberView()
    {
        InitializeComponent();
    }

    private void DataObject_OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        // Pasted text goes to PasteCommand in place of the plain paste: it splits a
        // "NUMBER COUNTRY" into the number and the country.
        if (DataContext is FindCarNumberViewModel viewModel && e.DataObject.GetData(typeof(string)) is string text)
        {
            e.CancelCommand();
            viewModel.PasteCommand.Execute(text);
        }
    }
}
