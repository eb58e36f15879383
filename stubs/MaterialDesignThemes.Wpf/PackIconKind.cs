// Stand-in for MaterialDesignThemes (not served here): the icons that the views name.
namespace MaterialDesignThemes.Wpf;

public enum PackIconKind
{
    Search,
    SecurityLock,
    Users,
}
