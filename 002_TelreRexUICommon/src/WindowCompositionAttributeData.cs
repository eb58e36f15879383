/*
 * Pairs an attribute with a pointer to its data and that data's size.
 */
using System;

namespace TelreRex.UICommon;

internal struct WindowCompositionAttributeData
{
    public WindowCompositionAttribute Attribute;
    public IntPtr Data;
    public int SizeOfData;
}
