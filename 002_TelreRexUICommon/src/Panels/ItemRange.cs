/*
 * Holds an inclusive range of item indices; Contains matches every index from StartIndex through
 * EndIndex, both ends included.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.UICommon.Panels
{
    public struct ItemRange
    {
        public int StartIndex { get; }
        public int EndIndex { get; }

        public ItemRange(int startIndex, int endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public bool Contains(int itemIndex) => itemIndex >= StartIndex && itemIndex <= EndIndex;
    }
}
