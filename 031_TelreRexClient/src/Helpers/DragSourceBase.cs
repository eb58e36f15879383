/*
 * Base adapter for GongSolutions drag sources. The interface is implemented explicitly and routes
 * only StartDrag and CanStartDrag to overridable members; the drop, finish and cancel callbacks do
 * nothing.
 */
using System;
using System.Windows;
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.Client.Helpers
{
    public abstract class DragSourceBase : IDragSource
    {
        void IDragSource.StartDrag(IDragInfo dragInfo) => StartDrag(dragInfo);
        bool IDragSource.CanStartDrag(IDragInfo dragInfo) => CanStartDrag(dragInfo);
        void IDragSource.Dropped(IDropInfo dropInfo) {}
        void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) {}
        void IDragSource.DragCancelled() {}
        /// <summary>
        /// Returns true for every exception the drag-drop library reports.
        /// </summary>
        bool IDragSource.TryCatchOccurredException(Exception exception) => true;

        protected abstract object CreateDragData(IDragInfo dragInfo);

        /// <summary>
        /// Overrides that skip this base call must set dragInfo.Effects and Data themselves.
        /// </summary>
        protected virtual void StartDrag(IDragInfo dragInfo)
        {
            dragInfo.Effects = Effects;
            dragInfo.Data = CreateDragData(dragInfo);
        }
        protected virtual bool CanStartDrag(IDragInfo dragInfo) => true;

        public DragDropEffects Effects { get; set; } = DragDropEffects.Copy;
    }
}
