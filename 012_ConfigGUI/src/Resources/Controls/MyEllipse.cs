/*
 * Wraps a shape rule as a WPF dependency object that holds a palette color, a canvas size and two
 * points scaled from the rule's coordinates. Changing Width or Height rescales the stored points
 * in proportion. For polygon rules, setting Points hooks the collection and each point's
 * CoordsChanged, so moving a point runs Point_PropertyChanged. For restricted rules, that handler
 * moves the other point along or reverts the move near the bounds. The shared _arranging flag
 * mutes that handler while the class writes coordinates itself.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace ConfigGUI.Resources.Controls
{
    public class MyEllipse : DependencyObject
    {
        /// <summary>
        /// Set while this class writes point coordinates itself, so Point_PropertyChanged returns
        /// at once instead of reacting to those writes; every path that sets it clears it again
        /// before leaving.
        /// </summary>
        private bool _arranging = false;

        private readonly string _name;
        private readonly string _id;
        public RendaTra.ShapeRule Shape { get; }

        public event EventHandler<ObservableCollection<RendaTra.PointD>> PointsChanged;
 
        private void RaisePointsChanged()
        {
            PointsChanged?.Invoke(this, Points);
        }

        /// <summary>
        /// Registered without default metadata, so Points is null until the constructor assigns a
        /// new collection, and OnPropertyChanged relies on that null when Width and Height are
        /// first set.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register(nameof(Points), typeof(ObservableCollection<RendaTra.PointD>), typeof(MyEllipse));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(double), typeof(MyEllipse),
                new PropertyMetadata(0.0d));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(nameof(Height), typeof(double), typeof(MyEllipse),
                new PropertyMetadata(0.0d));

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(nameof(Color), typeof(Color), typeof(MyEllipse),
                new PropertyMetadata(new Color()));

        /// <summary>
        /// Indexed by shape ID modulo the 11 entries, so colors repeat every 11 IDs: ID 13 gives
        /// index 2, OrangeRed.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Colors.DodgerBlue,
            Colors.LimeGreen,
            Colors.OrangeRed,
            Colors.Magenta,
            Colors.Cyan,
            Colors.Yellow,
            Colors.Aquamarine,
            Colors.BlueViolet,
            Colors.Coral,
            Colors.DarkOliveGreen,
            Colors.MediumBlue
        };
        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            private set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Joins ID and name with a dot, e.g. ID 3 with name "Gate" gives "3. Gate".
        /// </summary>
        public string ToolTip => _id + ". " + _name;

        public ObservableCollection<RendaTra.PointD> Points
        {
            get => (ObservableCollection<RendaTra.PointD>)GetValue(PointsProperty);
            private set => SetValue(PointsProperty, value);
        }

        /// <summary>
        /// Reads indexes 0 and 1 of the rule's points, so the rule is expected to hold at least two
        /// of them.
        /// </summary>
        public MyEllipse(RendaTra.ShapeRule shapeRule, double width, double height)
        {
            Shape  = shapeRule;
            Width  = width;
            Height = height;
            Color  = Palette[shapeRule.ID % Palette.Length];

            _name  = shapeRule.Name;
            _id    = shapeRule.ID.ToString();

            // Assigned after Width and Height, so the rescaling branches in OnPropertyChanged find
            // Points null and skip; for polygon rules this assignment hooks the still empty
            // collection, and the two Add calls below then subscribe each point through
            // Points_CollectionChanged.
            Points = new ObservableCollection<RendaTra.PointD>();

            // Rule coordinates are multiplied by the current size: with Width 200 and Height 100,
            // a rule point (0.5, 0.3) becomes (100, 30).
            var x0 = shapeRule.Points[0].X * Width;
            var y0 = shapeRule.Points[0].Y * Height;
            
            var x1 = shapeRule.Points[1].X * Width;
            var y1 = shapeRule.Points[1].Y * Height;

            Points.Add(new RendaTra.PointD(x0, y0, false));
            Points.Add(new RendaTra.PointD(x1, y1, false));
        }

        /// <summary>
        /// Keeps points proportional to the size and moves the subscriptions when the Points
        /// collection is replaced.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == WidthProperty)
            {
                // Set so that Point_PropertyChanged ignores any coordinate change the rescaling
                // below causes.
                _arranging = true;
                if (Points != null)
                {
                    // Each X is scaled by new width over old width: going from 200 to 400 moves X
                    // 50 to 50 / 200 * 400 = 100; the Height branch rescales Y the same way.
                    foreach (var point in Points)
                        point.X = point.X / (double)e.OldValue * Width;
                }
                _arranging = false;
            }
            else if (e.Property == HeightProperty)
            {
                _arranging = true;
                if (Points != null)
                {
                    foreach (var point in Points)
                        point.Y = point.Y / (double)e.OldValue * Height;
                }
                _arranging = false;
            }
            else if (e.Property == PointsProperty && Shape.IsPolygon)
            {
                // Runs only when Shape.IsPolygon, since only then were handlers attached; the
                // replaced collection and its points are unhooked so they no longer drive this
                // ellipse.
                if (e.OldValue is ObservableCollection<RendaTra.PointD> oldPoints)
                {
                    oldPoints.CollectionChanged -= Points_CollectionChanged;
                    foreach (var point in oldPoints)
                    {
                        point.CoordsChanged -= Point_PropertyChanged;
                    }
                }

                if (e.NewValue is ObservableCollection<RendaTra.PointD> newPoints)
                {
                    // подписка на изменения коллекции
                    newPoints.CollectionChanged += Points_CollectionChanged;

                    // подписка на лок точек
                    foreach (var point in newPoints)
                    {
                        point.CoordsChanged += Point_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps CoordsChanged subscriptions in step with the collection: added points are hooked
        /// and removed ones unhooked, while Replace, Move and Reset change no subscriptions here.
        /// </summary>
        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RendaTra.PointD newPoint in e.NewItems)
                    {
                        newPoint.CoordsChanged += Point_PropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RendaTra.PointD oldPoint in e.OldItems)
                    {
                        oldPoint.CoordsChanged -= Point_PropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    // Any action outside the five known values ends in an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Handles a hooked point moving; sender is the moved point and oldPoint its position
        /// before the move. Only rules that are both polygon and restricted are constrained. Below,
        /// d means the vertical distance between the two points and the side margin is 0.75 * d.
        /// </summary>
        private void Point_PropertyChanged(object sender, Point oldPoint)
        {
            if (_arranging) return;

            var point = (RendaTra.PointD)sender;

            if (Shape.IsPolygon && Shape.IsRestricted)
            {
                // Held for the whole adjustment so writes to the other point, or reverts of the
                // moved one, do not re-enter this handler.
                _arranging = true;
                //В случае, если двигалась первая точка
                if (point == Points[0])
                {
                    // With d taken from the new position, tests whether the first point lies more
                    // than d from the top and bottom and more than 0.75 * d from the left and
                    // right edges.
                    if (Points[0].Y > Math.Abs(Points[0].Y - Points[1].Y) &&
                        Points[0].Y < Height - Math.Abs(Points[0].Y - Points[1].Y) &&
                        Points[0].X > 0.75 * Math.Abs(Points[0].Y - Points[1].Y) &&
                        Points[0].X < Width - 0.75 * Math.Abs(Points[0].Y - Points[1].Y))
                        //Если первая точка вне зоны соприкосновения
                    {
                        // Example: Width 200, Height 100, points (100, 50) and (100, 30); moving
                        // the first to (110, 55) gives d = 25, all four tests pass, so the second
                        // becomes (110, 35) and the distance stays 20.
                        Points[1].Y += Points[0].Y - oldPoint.Y;
                        Points[1].X =  Points[0].X;
                        //Двигать только вторую точку, сохраняя по X первую и вторую, но без зоны соприкосновения
                    }
                    else
                    {
                        // Near the top or bottom the test is repeated with d from the old
                        // position; if the first point still fits, the second follows vertically,
                        // otherwise the first point's Y is restored and the second point takes the
                        // first point's old X.
                        if (Points[0].Y <= Math.Abs(Points[0].Y - Points[1].Y) ||
                            Points[0].Y >= Height - Math.Abs(Points[0].Y - Points[1].Y))
                            //В случае, если первая точка ближе к вертикальной границе, чем ко второй
                        {
                            if (Points[0].Y > Math.Abs(oldPoint.Y - Points[1].Y) &&
                                Points[0].Y + Math.Abs(oldPoint.Y - Points[1].Y) < Height)
                            {
                                Points[1].Y += Points[0].Y - oldPoint.Y;
                                //Просто двигаем вертикальную координату второй точки
                            }
                            else
                            {
                                Points[0].Y = oldPoint.Y;
                                Points[1].X = oldPoint.X;
                                //Если где-то произошло соприкосновение с углом, сбрасываем в предыдущее положение
                            }
                        }
                        //В случае, если первая точка ближе к горизонтальной границе, чем ко второй
                        if (Points[0].X <= 0.75 * Math.Abs(Points[0].Y - Points[1].Y) ||
                            Points[0].X >= Width - 0.75 * Math.Abs(Points[0].Y - Points[1].Y))
                        {
                            // Same check against the left and right edges with margin 0.75 * d
                            // from the old distance; on success the second point follows
                            // horizontally, otherwise the first point's X is restored and the
                            // second point takes the first point's vertical shift.
                            if (Points[0].X > 0.75 * Math.Abs(oldPoint.Y - Points[1].Y) &&
                                Points[0].X < Width - 0.75 * Math.Abs(oldPoint.Y - Points[1].Y))
                            {
                                Points[1].X += Points[0].X - oldPoint.X;
                                //Просто двигаем горизонтальную координату второй точки
                            }
                            else
                            {
                                Points[0].X = oldPoint.X;
                                Points[1].Y += Points[0].Y - oldPoint.Y;
                                //Если где-то произошло соприкосновение с углом, сбрасываем в предыдущее положение
                            }
                        }
                    }
                }
                //В случае, если двигалась вторая точка
                else if (point == Points[1])
                {
                    // When the second point moved, d is measured from its new position; if the
                    // first point still fits with that d on all four sides, the second point may
                    // change only the distance, and its X is snapped to the first point's.
                    if (Points[0].Y + Math.Abs(Points[0].Y - Points[1].Y) < Height &&
                        Points[0].Y - Math.Abs(Points[0].Y - Points[1].Y) > 0 &&
                        Points[0].X + 0.75 * Math.Abs(Points[0].Y - Points[1].Y) < Width &&
                        Points[0].X - 0.75 * Math.Abs(Points[0].Y - Points[1].Y) > 0)
                        //Если первая точка вне зоны соприкосновения
                    {
                        //Переместить только вторую точку, сохраняя по X первую и вторую, но без зоны соприкосновения
                        Points[1].X = Points[0].X;
                    }
                    else
                    {
                        // Otherwise the vertical fit decides: if it holds, the second point gets
                        // its old X back and its Y adjusted, and if not, both its coordinates are
                        // restored.
                        if (Points[0].Y - Math.Abs(Points[0].Y - Points[1].Y) > 0 &&
                            Points[0].Y + Math.Abs(Points[0].Y - Points[1].Y) < Height)
                            //Если первая точка по вертикали соприкасается только с второй
                        {
                            //Разрешить движение второй по горизонтали и только для того, чтобы не "съесть" первую, по вертикали
                            Points[1].X = oldPoint.X;
                            Points[1].Y += Points[0].Y - oldPoint.Y;
                        }
                        else
                        {
                            Points[1].Y = oldPoint.Y;
                            Points[1].X = oldPoint.X;
                            //Иначе запретить движение
                        }

                        // A second test on the side margins then decides whether the second
                        // point's Y or its X is restored to the old value.
                        if (Points[0].X + 0.75 * Math.Abs(Points[0].Y - Points[1].Y) < Width ||
                            Points[0].X - 0.75 * Math.Abs(Points[0].Y - Points[1].Y) > 0)
                            //Если первая точка по горизонтали соприкасается только с второй
                        {
                            //Разрешить движение второй по вертикали и только для того, чтобы не "съесть" первую, по горизонтали
                            Points[1].Y = oldPoint.Y;
                        }
                        else
                        {
                            Points[1].X = oldPoint.X;
                            //Иначе запретить движение
                        }
                    }
                }
                // Cleared only inside this branch, because only this branch set it.
                _arranging = false;
            }
        }
    }
}
