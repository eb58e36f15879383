/*
 * Adds a typed CreateDragDataTemplated hook over DragSourceBase. DragSource<T> supplies the same
 * fixed object, given at construction, as the payload of every drag.
 */
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.Client.Helpers
{
    public abstract class DragSourceBase<T> : DragSourceBase
    {
        protected abstract T CreateDragDataTemplated(IDragInfo dragInfo);

        protected sealed override object CreateDragData(IDragInfo dragInfo) => CreateDragDataTemplated(dragInfo);
    }

    public class DragSource<T> : DragSourceBase<T>
    {
        public T DragData { get; }

        public DragSource(T dragData)
        {
            DragData = dragData;
        }

        protected override T CreateDragDataTemplated(IDragInfo dragInfo) => DragData;
    }
}
