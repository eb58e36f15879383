/*
 * Counts the video servers among a sequence of tree nodes.
 */
using System.Collections.Generic;
using Catel.MVVM.Converters;
using TelreRex.Configurator.ViewModels.TreeElements;
using TelreRex.UICommon.Controls.TreeListView;
using System;
using System.Linq;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    ///  Return servers count for any <see cref="ITreeNodeViewModel"/>
    /// </summary>
    public class TreeNodeViewModelsToServersCountConverter : ValueConverterBase<IEnumerable<ITreeNodeViewModel>>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(IEnumerable<ITreeNodeViewModel> value, Type targetType, object parameter)
        {
            // Only nodes that are VideoServerInTreeViewModel are counted, other node types are
            // skipped, and nested children are not walked.
            return value.OfType<VideoServerInTreeViewModel>().Count();
        }

        #endregion
    }
}
