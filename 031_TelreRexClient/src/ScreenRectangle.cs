namespace TelreRex.Client
{
    /// <summary>
    /// One monitor of the computer: its ID, whether it is the primary one, its area in the units
    /// WPF places windows in, and whether the client shows a surveillance window on it (IsChecked).
    /// </summary>
    public class ScreenRectangle : NotifyObject
    {
        private bool _isChecked;

        public ScreenRectangle(string id, bool primary, double left, double top, double width, double height)
        {
            ID = id;
            Primary = primary;
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public string ID { get; }

        public bool Primary { get; }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public override string ToString() => ID;
    }
}
