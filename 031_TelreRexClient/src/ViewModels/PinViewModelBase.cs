using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A camera pin shown as a glyph of a video cell: its name and state follow the pin.
    /// </summary>
    public abstract class PinViewModelBase : ViewModelBase, IGlyphViewModel, IPinViewModel
    {
        protected PinViewModelBase(ICameraPin pin)
        {
            SetPin(pin ?? throw new ArgumentNullException(nameof(pin)));
        }

        public ICameraPin Pin { get; private set; }

        public string Name => Pin.Name;

        public bool? State => Pin.State;

        public abstract bool IsOut { get; }

        public Command<IGlyphViewModel> RemoveGlyphCommand
        {
            get => GetValue<Command<IGlyphViewModel>>(RemoveGlyphCommandProperty);
            set => SetValue(RemoveGlyphCommandProperty, value);
        }

        public static readonly PropertyData RemoveGlyphCommandProperty =
            RegisterProperty<PinViewModelBase, Command<IGlyphViewModel>>(x => x.RemoveGlyphCommand);

        /// <summary>
        /// The pin object of the same marker may be replaced when its channel reconnects.
        /// </summary>
        public void UpdateModel(object model)
        {
            if (model is ICameraPin pin && !ReferenceEquals(pin, Pin))
                SetPin(pin);
        }

        protected override Task CloseAsync()
        {
            Pin.PropertyChanged -= OnPinPropertyChanged;
            return base.CloseAsync();
        }

        private void SetPin(ICameraPin pin)
        {
            if (Pin != null)
                Pin.PropertyChanged -= OnPinPropertyChanged;

            Pin = pin;
            Pin.PropertyChanged += OnPinPropertyChanged;
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(State));
        }

        private void OnPinPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(ICameraPin.State) or nameof(ICameraPin.Name) or null)
                RaisePropertyChanged(e.PropertyName ?? nameof(State));
        }
    }
}
