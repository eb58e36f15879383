/*
 * Handles a tree item dropped onto an object map when that item wraps another ObjectMap. The
 * target map and the drop position are kept in fields while approval is awaited. After approval, a
 * transition to that map is created at the drop position, the cached angle and scale are applied,
 * and the transition is added to the shared collection. Confirmation is requested only for a
 * transition that points back to the map being edited.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using TelreRex.Client.ViewModels;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using ClientResources = TelreRex.Client.Localization.Global;
using TelreRex.ClientCore;
using TelreRex.Play;
using GongSolutions.Wpf.DragDrop.Utilities;
using TelreRex.Client.Controls;
using System.Windows;
using TelreRex.Client.Controls.TreeView;
using Catel.Logging;
using TelreRex.UICommon;

namespace TelreRex.ObjectMap.ViewModels
{
    public class AddingTransition : AddingElement<ObjectMapTransition>
    {
        private ObjectMap _addedObjectMap;

        public AddingTransition(ObjectMap objectMap, Catel.MVVM.IViewModel dialogContext, IDialogService dialogService,
            IVisualPropertiesCache<ObjectMapTransition> cache,
            System.Collections.ObjectModel.ObservableCollection<ObjectMapTransition> addedCollection) : base(objectMap, dialogContext, dialogService, cache, addedCollection)
        {
        }

        public override async Task AddElementAsync(IDropInfo dropInfo)
        {
            // Non-tree data is ignored, and so is tree content that is not an ObjectMap, so only
            // maps can become transitions.
            if (dropInfo.Data is not TreeContent { } content) return;

            if (content.Content is not ObjectMap nestedMap) return;

            // Stored so ShouldShowDialog and CreateObjectMapTransition can reach the dropped map
            // after the await.
            _addedObjectMap = nestedMap;

            _position = GetRelativeDropPosition(dropInfo);

            var approved = await ApproveAddition();

            if (!approved) return;

            var transition = CreateObjectMapTransition();
            _cache.SetVisualProperties(transition);
            _addedCollection.Add(transition);
        }

        ObjectMapTransition CreateObjectMapTransition()
        {
            var transition = new ObjectMapTransition(_addedObjectMap);

            transition.MoveToRelativePosition(_position);

            return transition;
        }

        protected override bool ShouldShowDialog()
        {
            // True when the dropped map is the map being edited, so a transition back to the same
            // map has to be confirmed.
            return _objectMap == _addedObjectMap;
        }

        protected override Task<bool> ShowConfirmAddDialogAsync()
        {
            return _dialogService.ShowConfirmDialogAsync(_dialogContext, ClientResources.Language.AddTransitionDialogTitleText,
                ClientResources.Language.AddTransitionDialogBodyText ?? "");
        }
    }
}
