/*
 * Tree element that always reports itself expanded and ignores attempts to collapse it; otherwise
 * it behaves like the base element decorator.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Client.VirtualTree.ViewCollections
{
    public class HierarchyRootElementDecorator<T> : HierarchyElementDecorator<T>
    {
        public HierarchyRootElementDecorator(T value, HierarchyElementDecorator<T> parent, int depth, Func<T, IList<T>> getChildren) : base(value, parent, depth, getChildren)
        {

        }

        public override bool IsExpanded { get => true; set { } }
    }
}
