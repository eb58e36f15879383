/*
 * Lets a settings type expose a minimum and a maximum object size, each a float width-height pair.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public interface IObjectedSettings
    {
        SizeF MinObjectSize { get; set; }
        SizeF MaxObjectSize { get; set; }
    }
}
