/*
 * Extends a person view model for the preparation list with a check state, a status message and
 * the source file path. Check state and message raise change notifications through
 * RaisePropertyChanged.
 */
namespace ConfigGUI.ViewModel
{
    public class PrePersonDataVM : PersonDataVM
    {
        #region Private fields

        private bool _isChecked;
        private string _message;

        #endregion

        #region Public props

        public bool IsChecked
        {
            get => _isChecked;
            set => RaisePropertyChanged(ref _isChecked, value);
        }

        public string Message
        {
            get => _message;
            set => RaisePropertyChanged(ref _message, value);
        }

        /// <summary>
        /// A plain auto-property, so changing it raises no notification.
        /// </summary>
        public string FileSource { get; set; }
        #endregion
    }
}
