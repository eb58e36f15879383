// Stand-in for MahApps.Metro (not served here): the item that a HamburgerMenu click chose.
using System;

namespace MahApps.Metro.Controls;

public class HamburgerMenuItemInvokedEventArgs : EventArgs
{
    public HamburgerMenuItemInvokedEventArgs(object invokedItem)
    {
        InvokedItem = invokedItem;
    }

    public object InvokedItem { get; }
}
