using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace TelreRex.Analytics.SetupBootstrap.Controls
{
    /// <summary>
    /// A page of the installer wizard: its header, the text of its next button and how far through
    /// the installation it stands.
    /// </summary>
    public abstract class PageViewModelBase : ObservableObject
    {
        private string _header;
        private string _buttonNextContent = "Далее";
        private int _stepProgress;

        /// <summary>
        /// Raised when the page's state may have changed whether the wizard can go on.
        /// </summary>
        public event EventHandler ButtonStateChanged;

        public string Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public string ButtonNextContent
        {
            get => _buttonNextContent;
            set => SetProperty(ref _buttonNextContent, value);
        }

        public int StepProgress
        {
            get => _stepProgress;
            set => SetProperty(ref _stepProgress, value);
        }

        protected void RaiseButtonStateChanged()
        {
            ButtonStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
