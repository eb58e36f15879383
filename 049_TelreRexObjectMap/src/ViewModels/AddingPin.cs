/*
 * Handles a pin dropped onto an object map. AddElementAsync stores the dragged pin info and the
 * drop position in fields, waits for approval, then builds the pin, applies cached visual
 * properties and adds it to the shared collection. The two overrides below read the stored pin, so
 * the fields must be set before approval is awaited.
 */
using System;
using System.Linq;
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
    public class AddingPin : AddingElement<ObjectMapPin>
    {
        private PinDragInfo _pin;

        public AddingPin(ObjectMap objectMap, Catel.MVVM.IViewModel dialogContext, IDialogService dialogService,
            IVisualPropertiesCache<ObjectMapPin> cache,
            System.Collections.ObjectModel.ObservableCollection<ObjectMapPin> addedCollection) : base(objectMap, dialogContext, dialogService, cache, addedCollection)
        {
        }

        public override async Task AddElementAsync(IDropInfo dropInfo)
        {
            // Drops that carry anything other than PinDragInfo are ignored without feedback.
            if (dropInfo.Data is not PinDragInfo { } pin) return;

            _pin = pin;

            // The position is stored in a field so CreateObjectMapPin can place the new pin after
            // the asynchronous approval.
            _position = GetRelativeDropPosition(dropInfo);

            var approved = await ApproveAddition();

            if (!approved) return;

            var objectMapPin = CreateObjectMapPin();
            // Cached angle, scale and colours are applied before adding, so the new pin starts
            // with the values last set on a pin.
            _cache.SetVisualProperties(objectMapPin);
            _addedCollection.Add(objectMapPin);
        }

        ObjectMapPin CreateObjectMapPin()
        {
            var objectMapPin = new ObjectMapPin(_pin.Name, _pin.Marker, _pin.State, _pin.IsOut);

            objectMapPin.MoveToRelativePosition(_position);

            return objectMapPin;
        }

        protected override bool ShouldShowDialog()
        {
           // Confirmation is needed only when the map already holds a pin with the same marker; a
           // marker not yet on the map is added without asking.
           return _objectMap.Pins.Any(s=>s.Marker== _pin.Marker);
        }

        protected override Task<bool> ShowConfirmAddDialogAsync()
        {
            // The body text is followed by the pin name in quotes and a question mark.
            return _dialogService.ShowConfirmDialogAsync(_dialogContext, ClientResources.Language.AddPinDialogTitleText,
                ClientResources.Language.AddPinDialogBodyText + " \"" + _pin.Name + "\"?");
        }
    }
}
