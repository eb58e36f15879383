namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// One text filter of a list's column: the text and whether the filter is on.
    /// </summary>
    public class FilteredMessage : NotifyObject
    {
        private bool _isActive;
        private string _text;

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }
    }
}
