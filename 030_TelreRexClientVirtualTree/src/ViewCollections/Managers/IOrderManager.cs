/*
 * Ordering contract for T: sort descriptions update the current comparer, and Compare or
 * GetComparer supply comparisons.
 */
using System.Collections.Generic;
using System.ComponentModel;
namespace TelreRex.Client.VirtualTree.ViewCollections.Managers
{
    public interface IOrderManager<T>
    {
        void UpdateCurrentComparer(SortDescriptionCollection collection);

        int Compare(T left, T rigth);
        IComparer<T> GetComparer();
    }
}
