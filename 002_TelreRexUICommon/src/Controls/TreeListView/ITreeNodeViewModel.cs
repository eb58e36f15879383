/*
 * Contract for a tree node view model: expansion and selection flags, read-only children of the
 * same type, the wrapped model and a name, on top of Catel view-model and validation interfaces.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.UICommon.Controls.TreeListView;

public interface ITreeNodeViewModel : IViewModel, IValidatable, INotifyDataErrorInfo, INotifyDataWarningInfo, IDataErrorInfo, IDataWarningInfo, INotifyPropertyChanged
{
    bool IsExpanded { get; set; }

    bool IsSelected { get; set; }

    ReadOnlyObservableCollection<ITreeNodeViewModel> Children { get; }

    object Model { get; }

    string Name { get; }
}
