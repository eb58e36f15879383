namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Center, Left, Top, Right and Bottom act on one tab group; the Root values act on the whole
    /// widget.
    /// </summary>
    public enum DropArea
    {
        /// <summary>
        /// Добавить элемент в центральную часть TabGroup
        /// </summary>
        Center,

        // Перетаскивание на края вкладки

        Left,

        Top,

        Right,

        Bottom,

        // Перетаскивание на край корня виджета
        // Создаёт новые контейнеры

        RootLeft,

        RootTop,

        RootRight,

        RootBottom
    }
}
