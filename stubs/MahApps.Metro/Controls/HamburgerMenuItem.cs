// Stand-in for MahApps.Metro (not served here): a HamburgerMenu item, its label and the object (such as
// the page to show) that it carries in Tag.
namespace MahApps.Metro.Controls;

public class HamburgerMenuItem
{
    public string Label { get; set; }

    public object Tag { get; set; }
}
