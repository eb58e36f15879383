/*
 * Draws a CellCount-by-CellCount grid over an image-sized area. Each cell is filled with the zone
 * brush where the mask holds 1 and with the inverse brush where it holds 0, and a red outline can
 * optionally be drawn around the cells that are set. Setting ImageSize resizes the control to
 * match and re-renders it. Setting ZoneMask re-renders and, on its first assignment only, keeps a
 * copy as OriginalZoneMask. Subclasses supply both brushes and the MarginMask fraction that
 * shrinks each drawn cell within its slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigGUI.Utils;

namespace ConfigGUI.Resources.Controls
{
    public abstract class AnalysisZoneBase : UserControl
    {
        /// <summary>
        /// Mask arrays are indexed [row, column], and OnRender reads indices 0 to CellCount-1 in
        /// both dimensions.
        /// </summary>
        internal static int CellCount { get; } = 50;
        
        protected abstract Brush ZoneBrush { get; }
        protected abstract Brush ZoneInverseBrush { get; }
        protected abstract double MarginMask { get; }
        
        private byte[,] _zoneMask;
        public byte[,] OriginalZoneMask { get; private set; }

        public bool ShowNeuroProcessMask { get; init; }
        public byte[,] ZoneMask
        {
            get => _zoneMask;
            set
            {
                // The copy is taken only while no mask has been set, so later assignments leave
                // OriginalZoneMask holding the first mask.
                if (_zoneMask == null)
                    OriginalZoneMask = (byte[,])value.Clone();

                _zoneMask = value;
                InvalidateVisual();
            }
        }

        private Size _imageSize;
        public Size ImageSize
        {
            get => _imageSize;
            set
            {
                _imageSize = value;
                SetupCellGridSize();
                InvalidateVisual();
            }
        }

        private void SetupCellGridSize()
        {
            double originalHeight = ImageSize.Height;
            double originalWidth = ImageSize.Width;
            // A zero dimension leaves Width and Height as they were instead of collapsing the
            // control.
            if (originalWidth == 0 || originalHeight == 0)
                return;
            Height = ImageSize.Height;
            Width = ImageSize.Width;
        }

        protected AnalysisZoneBase()
        {
            Opacity = 0.52;
        }
        
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // draw grid
            double cellWidth = ActualWidth / CellCount;
            // With ActualWidth 500 and CellCount 50, each column slot is 10 pixels wide, and rows
            // divide ActualHeight the same way.
            double cellHeight = ActualHeight / CellCount;

            double leftMargin = 0d;
            double topMargin = 0d;

            bool isSetAnyMask = false;
            // The minimum starts at the far corner and the maximum at the origin, so the first set
            // cell replaces both.
            Point minNeuroMaskPoint = new Point(ActualWidth, ActualHeight);
            Point maxNeuroMaskPoint = new Point(0, 0);
            
            for (int r = 0; r < CellCount; r++)
            {
                for (int c = 0; c < CellCount; c++)
                {
                    var code = ZoneMask[r, c];
                    
                    // MarginMask scales only the drawn rectangle, not the step between slots; for
                    // example 0.9 of a 10-pixel slot draws 9 pixels and leaves a 1-pixel gap.
                    double elementWidth = cellWidth * MarginMask;
                    double elementHeight = cellHeight * MarginMask;
                    
                    if (code == 1)
                    {
                        minNeuroMaskPoint = DrawNeuroMaskHelper.SetMinValues(minNeuroMaskPoint, leftMargin, topMargin);
                        // The maximum uses the drawn cell's far edge, so the bounding box covers
                        // the whole of the last set cell.
                        maxNeuroMaskPoint = DrawNeuroMaskHelper.SetMaxValues(maxNeuroMaskPoint, leftMargin + elementWidth, topMargin + elementHeight);
                        isSetAnyMask = true;
                        
                        dc.DrawRectangle(ZoneBrush, null, new Rect(leftMargin, topMargin, elementWidth, elementHeight));
                    }
                    else if (code == 0)
                        dc.DrawRectangle(ZoneInverseBrush, null, new Rect(leftMargin, topMargin, elementWidth, elementHeight));
                    else
                    {
                        // Any value other than 0 or 1 stops rendering with an exception.
                        throw new Exception($"Data of zone must be 0 or 1. Now DataZone = {code}");
                    }

                    leftMargin += cellWidth;
                }
                topMargin += cellHeight;
                leftMargin = 0;
            }

            if (isSetAnyMask && ShowNeuroProcessMask)
            {
                // The bounding box of the set cells goes with RenderSize to the helper, whose
                // rectangle is then outlined with a 2-pixel red pen.
                var boldRoiRect = DrawNeuroMaskHelper.GetSquareForRectangle(new Rect(minNeuroMaskPoint, maxNeuroMaskPoint), RenderSize);
                dc.DrawRectangle(null, new Pen(Brushes.Red, 2), boldRoiRect);
            }
        }
    }
}
