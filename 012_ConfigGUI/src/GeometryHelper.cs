/*
 * Converts WPF points, vectors and sizes to System.Drawing float types. It also resamples square
 * byte masks between a 100x100 grid and a CellCount x CellCount grid, and turns four corner points
 * into an axis-aligned rectangle. PrepareMask shrinks a mask by taking one cell per block, and
 * PrepareMaskBack grows one by repeating each cell over a block. All methods are static and share
 * no state.
 */
using System.Linq;
using System.Windows;
using ConfigGUI.Resources.Controls;
using ConfigGUI.Utils;
using System;
using Point = System.Windows.Point;
using System.Drawing;

namespace ConfigGUI;

public static class GeometryHelper
{
    /// <summary>
    /// Extension form; both coordinates are narrowed from double to float, so precision beyond
    /// float is lost.
    /// </summary>
    public static System.Drawing.PointF ToAnalyticsPoint(this System.Windows.Point pt)
    {
        return new System.Drawing.PointF((float)pt.X, (float)pt.Y);
    }

    public static System.Drawing.PointF ToAnalyticsPoint(System.Windows.Vector pt)
    {
        return new System.Drawing.PointF((float)pt.X, (float)pt.Y);
    }

    public static System.Drawing.SizeF ToAnalyticsSize(double width, double height)
    {
        return new System.Drawing.SizeF((float)width, (float)height);
    }

    /// <summary>
    /// Both candidates scale only the vertical distance, which is never negative, so s2 is
    /// returned; for example, Y values 10 and 40 give 60.
    /// </summary>
    public static float GetRelativeSize(Point p1, Point p2)
    {
        double deltaHeight = Math.Abs(p1.Y - p2.Y);
        double s1 = 1.5 * deltaHeight;
        double s2 = 2.0 * deltaHeight;
        double max = s1 >= s2 ? s1 : s2;
        return (float)max;
    }

    /// <summary>
    /// Takes the top-left cell of each partitionSize block within the first 100 rows and columns.
    /// For example, a 100x100 mask with a CellCount of 20 gives partitionSize 5 and samples rows
    /// and columns 0, 5, ..., 95.
    /// </summary>
    public static byte[,] PrepareMask(byte[,] processMask)
    {
        byte[,] zone = new byte[AnalysisZoneBase.CellCount, AnalysisZoneBase.CellCount];
        int partitionSize = processMask.GetLength(0) / AnalysisZoneBase.CellCount;
        for (int i = 0, j = 0; i < 100; i += partitionSize)
        {
            int kI = 0;
            for (int k = 0; k < 100; k += partitionSize)
            {
                zone[j, kI] = processMask[i, k];
                kI++;
            }

            j++;
        }

        return zone;
    }

    /// <summary>
    /// Works the other way from PrepareMask: each grid cell becomes a partitionSize square in a
    /// 100x100 mask, and the block size comes from the grid's row count.
    /// </summary>
    public static byte[,] PrepareMaskBack(byte[,] cellGridZoneMask)
    {
        byte[,] zone = new byte[100, 100];
        int dim0 = cellGridZoneMask.GetLength(0);
        int dim1 = cellGridZoneMask.GetLength(1);
        int partitionSize = 100 / dim0;
        int i = 0;
        for (int j = 0; j < dim0; j++)
        {
            int k = 0; // для обработки горизонтали
            for (int l = 0; l < dim1; l++)
            {
                // Every column of the block is written. For example, a 50x50 grid gives a block
                // of 2 and a 20x20 grid gives a block of 5.
                for (int m = 0; m < partitionSize; m++) // магия
                {
                    zone[i, k + m] = cellGridZoneMask[j, l];
                }

                k += partitionSize;
            }

            // Row i is complete only once the column loop ends, so copying it into the next
            // partitionSize - 1 rows has to come after that loop.
            for (int n = 0; n < 100; n++)
            {
                for (int o = 1; o < partitionSize; o++) zone[i + o, n] = zone[i, n];
            }

            i += partitionSize;
        }

        return zone;
    }

    public static byte[,] ConstructMask(byte value)
    {
        byte[,] zone = new byte[AnalysisZoneBase.CellCount, AnalysisZoneBase.CellCount];
        for (int i = 0; i < AnalysisZoneBase.CellCount; i++)
        {
            for (int j = 0; j < AnalysisZoneBase.CellCount; j++) zone[i, j] = value;
        }

        return zone;
    }

    /// <summary>
    /// Needs exactly four points. Coordinates are rounded to 6 decimals before the bounding box is
    /// measured, and a width or height of zero throws.
    /// </summary>
    public static System.Drawing.RectangleF PointsToRectangle(System.Windows.Point[] points)
    {
        if (points.Length != 4)
            throw new ArgumentException("Invalid points length!");

        System.Drawing.PointF[] pointsF =
        points.Select(point => new System.Drawing.PointF((float)Math.Round(point.X, 6), (float)Math.Round(point.Y, 6))).ToArray();
        float minX = pointsF.Min(x => x.X);
        float maxX = pointsF.Max(x => x.X);
        float minY = pointsF.Min(x => x.Y);
        float maxY = pointsF.Max(x => x.Y);
        float width = (float)Math.Round(maxX - minX, 6);
        float height = (float)Math.Round(maxY - minY, 6);

        if (width < float.Epsilon)
            throw new ArgumentException("Invalid points value!");
        if (height < float.Epsilon)
            throw new ArgumentException("Invalid points value!");

        // Each corner is the point that matches both bounding-box extremes under
        // DoubleUtil.Equals; FirstOrDefault yields a default PointF when no point matches.
        PointF onWSide = pointsF.Where(p => DoubleUtil.Equals(p.X, minX)).FirstOrDefault(p => DoubleUtil.Equals(p.Y, minY));
        PointF onENSide = pointsF.Where(p => DoubleUtil.Equals(p.X, maxX)).FirstOrDefault(p => DoubleUtil.Equals(p.Y, minY));
        PointF S1ESide = pointsF.Where(p => DoubleUtil.Equals(p.X, maxX)).FirstOrDefault(p => DoubleUtil.Equals(p.Y, maxY));
        PointF S2WSide = pointsF.Where(p => DoubleUtil.Equals(p.X, minX)).FirstOrDefault(p => DoubleUtil.Equals(p.Y, maxY));

        // These checks require the corners to share edges in pairs; for example, (0,0), (4,0),
        // (4,3), (0,3) pass and give RectangleF(0, 0, 4, 3).
        if (!DoubleUtil.Equals(onWSide.Y, onENSide.Y))
            throw new ArgumentException("Invalid size!");
        if (!DoubleUtil.Equals(S2WSide.Y, S1ESide.Y))
            throw new ArgumentException("Invalid size!");
        if (!DoubleUtil.Equals(onWSide.X, S2WSide.X))
            throw new ArgumentException("Invalid size!");
        if (!DoubleUtil.Equals(onENSide.X, S1ESide.X))
            throw new ArgumentException("Invalid size!");
        return new System.Drawing.RectangleF(onWSide.X, onWSide.Y, width, height);
    }
}
