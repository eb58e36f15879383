/*
 * Holds one editable shape built from a ShapeRule: the rule's points are scaled by Width and
 * Height into a live GeometryPoints collection, with extra handle points created with true as
 * their third constructor argument halfway along each segment when the rule has middle points.
 * Changes come in through three routes: OnPropertyChanged (resizing, collection replacement,
 * z-order), Points_CollectionChanged (hooking or unhooking points as they are added or removed)
 * and Point_PropertyChanged (a point's X or Y changed). Point_PropertyChanged keeps restricted
 * polygons rectangular, optionally at a fixed aspect ratio, and turns a dragged middle handle into
 * a real corner. Whenever the class moves points itself, the shared _arranging flag is raised so
 * those writes are not handled again as user edits. Relay commands expose adding, deleting and
 * reversing points and removing the shape, and two events report to the owner.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace RendaTra
{
	/// <summary>
	/// DependencyObject whose dependency properties carry the geometry, colour and styling; Bounds
	/// always holds the axis-aligned box around every point in GeometryPoints, middle handles
	/// included.
	/// </summary>
	public class MyShape : DependencyObject
	{
		public static readonly DependencyProperty GeometryPointsProperty =
			DependencyProperty.Register(nameof(GeometryPoints), typeof(ObservableCollection<PointD>), typeof(MyShape));

		public static readonly DependencyProperty ZIndexProperty =
			DependencyProperty.Register(nameof(ZIndex), typeof(int), typeof(MyShape));

		public static readonly DependencyProperty WidthProperty =
			DependencyProperty.Register(nameof(Width), typeof(double), typeof(MyShape), new PropertyMetadata((double)0));

		public static readonly DependencyProperty HeightProperty =
			DependencyProperty.Register(nameof(Height), typeof(double), typeof(MyShape), new PropertyMetadata((double)0));

		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register(nameof(Color), typeof(Color), typeof(MyShape), new PropertyMetadata(default(Color)));

		public static readonly DependencyProperty BackgroundImageSourceProperty =
			DependencyProperty.Register(nameof(BackgroundImageSource), typeof(ImageSource), typeof(MyShape));

		public static readonly DependencyProperty BackgroundImageOpacityProperty =
			DependencyProperty.Register(nameof(BackgroundImageOpacity), typeof(double), typeof(MyShape));

		public static readonly DependencyProperty BoundsProperty =
			DependencyProperty.Register(nameof(Bounds), typeof(Rect), typeof(MyShape));

		public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
			nameof(StrokeDashArray), typeof(DoubleCollection), typeof(MyShape),
			new FrameworkPropertyMetadata(new DoubleCollection()));

		public static readonly Color[] Palette = {
			Colors.DodgerBlue, Colors.LimeGreen, Colors.OrangeRed, Colors.Magenta,
			Colors.Cyan, Colors.Yellow, Colors.Aquamarine, Colors.BlueViolet,
			Colors.Coral, Colors.DarkOliveGreen, Colors.MediumBlue
		};

		/// <summary>
		/// Set while this class rewrites point coordinates itself, so Point_PropertyChanged ignores
		/// the resulting X/Y notifications instead of running the rectangle and handle logic again
		/// for each write.
		/// </summary>
		private bool _arranging;

		/// <summary>
		/// Raised by DeleteShapeCommand; this class does not remove itself, whoever listens must do
		/// it.
		/// </summary>
		public event EventHandler DeleteMeEvent;

		public ShapeRule Shape { get; }

		public double Width
		{
			get => (double)GetValue(WidthProperty);
			set => SetValue(WidthProperty, value);
		}

		public int ZIndex
		{
			get => (int)GetValue(ZIndexProperty);
			set => SetValue(ZIndexProperty, value);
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

		public ImageSource BackgroundImageSource
		{
			get => (ImageSource)GetValue(BackgroundImageSourceProperty);
			set => SetValue(BackgroundImageSourceProperty, value);
		}

		public double BackgroundImageOpacity
		{
			get => (double)GetValue(BackgroundImageOpacityProperty);
			set => SetValue(BackgroundImageOpacityProperty, value);
		}

		public Rect Bounds
		{
			get => (Rect)GetValue(BoundsProperty);
			private set => SetValue(BoundsProperty, value);
		}

		public string ToolTip { get; }

		public ObservableCollection<PointD> GeometryPoints
		{
			get => (ObservableCollection<PointD>)GetValue(GeometryPointsProperty);
			private set => SetValue(GeometryPointsProperty, value);
		}

		public DoubleCollection StrokeDashArray
		{
			get => (DoubleCollection)GetValue(StrokeDashArrayProperty);
			set => SetValue(StrokeDashArrayProperty, value);
		}

		/// <summary>
		/// A point expected to be in GeometryPoints; AddPoint inserts the new point just after it.
		/// </summary>
		public PointD SelectedLine { get; set; }

		public RelayCommand AddPointCommand { get; }

		public RelayCommand DeleteShapeCommand { get; }

		public RelayCommand Invert { get; }

		public RelayCommand<PointD> DeletePointCommand { get; }

		/// <summary>
		/// Raised by InvertArrows with the replaced collection as its argument, after
		/// GeometryPoints already holds the reversed one.
		/// </summary>
		public event EventHandler<ObservableCollection<PointD>> PointsChanged;

		/// <summary>
		/// Deleting a corner also removes the handles on either side of it and, when it had corners
		/// on both sides, leaves one new handle halfway between them. In the middle-point branches
		/// the corner itself is removed there, so the final Remove only has an effect when the
		/// shape has no middle points or is an ellipse.
		/// </summary>
		private void DeletePoint(PointD pointD)
		{
			if (Shape.HasMiddlePoints)
			{
				if (!Shape.IsEllipse && Shape.IsPolygon)
				{
					// In a closed polygon corners and handles alternate, so the neighbours of a
					// corner are handles; indexes wrap, so the first item's previous neighbour is
					// the last.
					var idx = GeometryPoints.IndexOf(pointD);
					var prev = idx - 1;
					var next = idx + 1;
					if (prev < 0) prev = GeometryPoints.Count - 1;
					if (next >= GeometryPoints.Count) next = 0;

					// The higher index is removed first so the lower index still points at the
					// same item. Example [m0,A,m1,B,m2,C], deleting B at 3: prev 2 and next 4, so
					// m2 goes first, then m1, giving [m0,A,B,C].
					if (next < prev)
					{
						// Удаляем предыдущую и следующую точки
						GeometryPoints.RemoveAt(prev);
						GeometryPoints.RemoveAt(next);
					}
					else
					{
						// Удаляем следующую и предыдущую точки
						GeometryPoints.RemoveAt(next);
						GeometryPoints.RemoveAt(prev);
					}

					// Вычисляем положение точки посередине
					idx = GeometryPoints.IndexOf(pointD);
					// Neighbours are now corners. Continuing the example: B is at 2, between A and
					// C; a handle at the midpoint of A and C is inserted at 2, pushing B to 3, and
					// RemoveAt(3) drops B, leaving [m0,A,mAC,C].
					prev = idx - 1;
					next = idx + 1;
					if (prev < 0) prev = GeometryPoints.Count - 1;
					if (next >= GeometryPoints.Count) next = 0;

					var prevPoint = GeometryPoints[prev];
					var nextPoint = GeometryPoints[next];
					var newX = (prevPoint.X + nextPoint.X) / 2;
					var newY = (prevPoint.Y + nextPoint.Y) / 2;

					// The new handle takes this shape's ZIndex.
					GeometryPoints.Insert(idx, new PointD(newX, newY, true) { ZIndex = this.ZIndex });
					GeometryPoints.RemoveAt(idx + 1);
					// Сделать все средние точки редактируемыми
					if (GeometryPoints.Count(x => !x.IsMiddle) < Shape.MaxPointCount)
					{
						foreach (var p in GeometryPoints.Where(x => x.IsMiddle)) p.IsEditable = true;
					}
				}
				else if (!Shape.IsEllipse && !Shape.IsPolygon)
				{
					// An open line does not wrap: an end point only has a handle on one side, so
					// the handle and the point are removed and nothing is inserted. Example
					// [A,m,B,m,C], deleting A, gives [B,m,C].
					var idx = GeometryPoints.IndexOf(pointD);
					var prev = idx - 1;
					var next = idx + 1;
					if (prev < 0)
					{
						GeometryPoints.RemoveAt(next);
						GeometryPoints.Remove(pointD);
					}
					else if (next >= GeometryPoints.Count)
					{
						GeometryPoints.RemoveAt(prev);
						GeometryPoints.Remove(pointD);
					}
					else
					{
						// For an inner corner, next is removed before prev to keep prev valid;
						// then the corner is replaced with a handle at the midpoint of its two
						// corner neighbours, as in the polygon branch.
						GeometryPoints.RemoveAt(next);
						GeometryPoints.RemoveAt(prev);

						// Вычисляем положение точки посередине
						idx = GeometryPoints.IndexOf(pointD);
						prev = idx - 1;
						next = idx + 1;

						var prevPoint = GeometryPoints[prev];
						var nextPoint = GeometryPoints[next];
						var newX = (prevPoint.X + nextPoint.X) / 2;
						var newY = (prevPoint.Y + nextPoint.Y) / 2;

						GeometryPoints.Insert(idx, new PointD(newX, newY, true) { ZIndex = this.ZIndex });
						GeometryPoints.RemoveAt(idx + 1);
					}

					// Сделать все средние точки редактируемыми
					if (GeometryPoints.Count(x => !x.IsMiddle) < Shape.MaxPointCount)
					{
						foreach (var p in GeometryPoints.Where(x => x.IsMiddle)) p.IsEditable = true;
					}
				}
			}

			// Если дальше можно удалять то удаляем
			GeometryPoints.Remove(pointD);
		}

		/// <summary>
		/// Only corners count, not handles; a restricted shape never loses points, a polygon keeps
		/// at least MinPointCount corners, and every shape keeps at least three corners before it
		/// allows a deletion. A null collection makes the comparison false.
		/// </summary>
		private bool CanDeletePoint([NotNull] PointD arg)
		{
			if (Shape.IsRestricted)
				return false;
			// Check point count
			if (Shape.IsPolygon && GeometryPoints.Count(x => !x.IsMiddle) <= Shape.MinPointCount)
				return false;
			return GeometryPoints?.Count(x => !x.IsMiddle) > 2;
		}

		/// <summary>
		/// Here the count includes handles, not only corners. A restricted open shape is held at 2
		/// points and a restricted polygon at 4.
		/// </summary>
		private bool CanAddPoint()
		{
			if (GeometryPoints.Count >= Shape.MaxPointCount)
				return false;

			// линия и запрещены новые точки
			if (!Shape.IsPolygon && Shape.IsRestricted && GeometryPoints.Count == 2)
				return false;

			if (Shape.IsPolygon && Shape.IsRestricted && GeometryPoints.Count == 4)
				return false;

			return true;
		}

		/// <summary>
		/// Building a new reversed collection and assigning it through the property setter, rather
		/// than reordering in place, makes OnPropertyChanged unhook the old points and hook the new
		/// collection.
		/// </summary>
		private void InvertArrows()
		{
			var inverted = new ObservableCollection<PointD>(GeometryPoints.Reverse());
			var old = GeometryPoints;
			GeometryPoints = inverted;
			PointsChanged?.Invoke(this, old);
		}

		/// <summary>
		/// Shape is assigned first because setting the dependency properties below runs
		/// OnPropertyChanged, which reads Shape. Width, Height and ZIndex are set while
		/// GeometryPoints is still null, so their rescale and propagation branches do nothing at
		/// this point.
		/// </summary>
		public MyShape([NotNull] ShapeRule shapeRule,
			double width, double height)
		{
			Shape = shapeRule;
			ZIndex = shapeRule.ZIndex;
			Width = width;
			Height = height;
			Color = shapeRule.Color;
			// Replaces the shared empty default collection from the metadata with one parsed from
			// the rule's dash mask.
			StrokeDashArray = DoubleCollection.Parse(shapeRule.StrokeDashMask);
			ToolTip = shapeRule.Tooltip;
			// Rule points are fractions of the shape size: with Width 400, a rule X of 0.25
			// becomes 100. Only the first four points get letter names; any later point is named
			// "X".
			var points = shapeRule.Points
				.Select((p, idx) => new PointD(p.X * Width, p.Y * Height, false)
				{
					ZIndex = shapeRule.ZIndex,
					Name = IdxToPointName(idx)
				})
				.ToList();
			// точки на середине линий
			if (Shape.HasMiddlePoints)
				for (var i = 0; i < points.Count; i += 2) // add middle only for lines
				{
					// i advances by 2 because each insert puts a handle after the current corner.
					// Trace for a polygon A,B,C: i=0 gives [A,m,B,C], i=2 gives [A,m,B,m,C], and
					// at i=4 finalIdx equals the count, so it wraps to 0 and the closing handle
					// between C and A is inserted at the front: [m,A,m,B,m,C]. An open line stops
					// there instead.
					var finalIdx = i + 1;
					if (finalIdx == points.Count)
						if (shapeRule.IsPolygon)
							finalIdx = 0;
						else
							break;
					var p1 = points[i];
					var p2 = points[finalIdx];

					var newX = (p1.X + p2.X) / 2;
					var newY = (p1.Y + p2.Y) / 2;
					// Handles can be dragged only while the rule starts below MaxPointCount, since
					// dragging one creates a corner.
					points.Insert(finalIdx, new PointD(newX, newY, true) { IsEditable = shapeRule.Points.Length < Shape.MaxPointCount });
				}

			// Setting the collection through the property runs OnPropertyChanged, which hooks the
			// point handlers and, for restricted polygons, squares the points up before Bounds is
			// computed here.
			GeometryPoints = new ObservableCollection<PointD>(points);
			Bounds = CalcBounds(GeometryPoints);
			AddPointCommand = new RelayCommand(AddPoint, CanAddPoint);
			DeleteShapeCommand = new RelayCommand(DeleteShape);
			Invert = new RelayCommand(InvertArrows);
			DeletePointCommand = new RelayCommand<PointD>(DeletePoint, CanDeletePoint);

			// Editability of the whole rule is pushed into every point by ShapeOnPropertyChanged.
			Shape.PropertyChanged += ShapeOnPropertyChanged;
		}

		/// <summary>
		/// Copies the rule's IsEditable onto every point, handles included, overriding whatever
		/// per-handle state the point-limit logic had set.
		/// </summary>
		private void ShapeOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Shape.IsEditable))
				// Update points
				foreach (var point in GeometryPoints)
					point.IsEditable = Shape.IsEditable;
		}

		private string IdxToPointName(int idx)
		{
			if (idx == 0) return "A";
			if (idx == 1) return "B";
			if (idx == 2) return "C";
			if (idx == 3) return "D";
			return "X";
		}

		/// <summary>
		/// Only raises DeleteMeEvent.
		/// </summary>
		private void DeleteShape()
		{
			DeleteMeEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Width and Height changes rescale every coordinate by new/old: with the old width 200 and
		/// the new 400, X 50 becomes 50 / 200 * 400 = 100. A collection replacement moves the
		/// handlers from the old collection to the new one, and a ZIndex change is copied to every
		/// point.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == WidthProperty)
			{
				// Raised so the per-point X writes are not treated as drags; IsEditable is
				// switched to true for the write and then restored to its previous value.
				_arranging = true;
				if (GeometryPoints != null)
					foreach (var p in GeometryPoints)
					{
						var edit = p.IsEditable;
						p.IsEditable = true;
						p.X = p.X / (double)e.OldValue * Width;
						p.IsEditable = edit;
					}

				_arranging = false;
				if (GeometryPoints != null && GeometryPoints.Count > 0)
					Bounds = CalcBounds(GeometryPoints);
			}
			else if (e.Property == HeightProperty)
			{
				_arranging = true;
				if (GeometryPoints != null)
					foreach (var p in GeometryPoints)
					{
						var edit = p.IsEditable;
						p.IsEditable = true;
						p.Y = p.Y / (double)e.OldValue * Height;
						p.IsEditable = edit;
					}

				_arranging = false;
				if (GeometryPoints != null && GeometryPoints.Count > 0)
					Bounds = CalcBounds(GeometryPoints);
			}
			else if (e.Property == GeometryPointsProperty && Shape.IsPolygon)
			{
				// This branch runs whenever the rule is a polygon, ellipse or not; a non-polygon
				// ellipse matches neither GeometryPoints branch and gets no handlers.
				if (e.OldValue is ObservableCollection<PointD> oldValue)
				{
					oldValue.CollectionChanged -= Points_CollectionChanged;
					foreach (var p in oldValue) p.PropertyChanged -= Point_PropertyChanged;
				}

				if (e.NewValue is ObservableCollection<PointD> newValue)
				{
					newValue.CollectionChanged += Points_CollectionChanged;
					foreach (var p in newValue)
					{
						p.ZIndex = Shape.ZIndex;
						p.PropertyChanged += Point_PropertyChanged;
					}

					// Если фигура в виде прямоугольника, то выравниваем точки, для горизонтали и вертикали
					// и сортируем список точек в порядке: левая верхняя, верхняя правая, правая нижняя, нижняя левая
					// делать это не надо, если мы меняем цвет точки или нечего такого
					if (Shape.IsRestricted)
					{
						// A restricted polygon is forced into an axis-aligned rectangle and
						// reordered to top-left, top-right, bottom-right, bottom-left; this needs
						// at least four points.
						_arranging = true;
						ToValidRectangle(newValue);
						SortRectangle();
						_arranging = false;
					}
				}

				Bounds = CalcBounds(GeometryPoints);
			}
			else if (e.Property == GeometryPointsProperty && !Shape.IsPolygon && !Shape.IsEllipse)
			{
				// Open lines get the same hook and unhook as polygons but no rectangle fixing and
				// no Bounds update here.
				if (e.OldValue is ObservableCollection<PointD> oldValue)
				{
					oldValue.CollectionChanged -= Points_CollectionChanged;
					foreach (var p in oldValue)
						p.PropertyChanged -= Point_PropertyChanged;
				}

				if (e.NewValue is ObservableCollection<PointD> newValue)
				{
					newValue.CollectionChanged += Points_CollectionChanged;
					foreach (var p in newValue) p.PropertyChanged += Point_PropertyChanged;
				}
			}
			else if (e.Property == ZIndexProperty)
			{
				// Null during construction, before GeometryPoints is first assigned.
				if (GeometryPoints == null) return;
				foreach (var point in GeometryPoints)
				{
					point.ZIndex = ZIndex;
				}
			}
		}

		/// <summary>
		/// Points 0 and 2 are taken as opposite corners and 1 and 3 are rebuilt from them. Example
		/// 0=(10,20), 2=(50,80): point 1 becomes (10,80) and point 3 becomes (50,20), so
		/// SortRectangle is needed afterwards to restore corner order.
		/// </summary>
		private static void ToValidRectangle(ObservableCollection<PointD> newValue)
		{
			newValue[1].X = newValue[0].X;
			newValue[3].Y = newValue[0].Y;

			newValue[1].Y = newValue[2].Y;
			newValue[3].X = newValue[2].X;
		}

		/// <summary>
		/// Only single adds and removes are supported: every other action, including those raised
		/// by Clear, by indexer assignment or by Move, throws. Bounds is recomputed after each
		/// change, which needs at least one point left.
		/// </summary>
		private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (PointD p in e.NewItems)
						p.PropertyChanged += Point_PropertyChanged;
					Bounds = CalcBounds(GeometryPoints);
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (PointD p in e.OldItems)
						p.PropertyChanged -= Point_PropertyChanged;
					Bounds = CalcBounds(GeometryPoints);
					break;
				case NotifyCollectionChangedAction.Reset:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Only X and Y changes matter. A restricted polygon keeps its rectangle (and aspect ratio,
		/// if any); for unrestricted non-ellipse shapes with handles, a dragged handle becomes a
		/// corner and a moved corner pulls its neighbouring handles to the new halfway positions.
		/// </summary>
		private void Point_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Writes made by this class while the flag is set, including those in this method,
			// return here, which stops the handler from calling itself again.
			if (_arranging) return;
			if (e.PropertyName == nameof(PointD.X) || e.PropertyName == nameof(PointD.Y))
			{
				PointD thisPoint = (PointD)sender;
				Bounds = CalcBounds(GeometryPoints);
				// Если фигура в виде прямоугольника, то выравниваем точки, для горизонтали и вертикали
				if (Shape.IsPolygon && Shape.IsRestricted)
				{
					_arranging = true;
					var sel = GeometryPoints.IndexOf(thisPoint);
					// In corner order top-left, top-right, bottom-right, bottom-left, the
					// diagonally opposite corner is two places away: sel 3 gives selOpp 1 in a
					// four-point list.
					var selOpp = (sel + 2) % GeometryPoints.Count;
					// Определяем связанные точки
					// line before selected. line after selected
					int line1, line2;
					// line1 ends up sharing sel's Y and selOpp's X, and line2 sharing sel's X and
					// selOpp's Y; after the aspect step, line1 and line2 are set from sel and
					// selOpp in that way.
					if (sel == 1 || sel == 3)
					{
						line2 = (sel + 1) % GeometryPoints.Count;
						line1 = (sel + 3) % GeometryPoints.Count;
					}
					else
					{
						line2 = (sel + 3) % GeometryPoints.Count;
						line1 = (sel + 1) % GeometryPoints.Count;
					}

					// xDiff and yDiff are the dragged corner's offset from its opposite corner.
					// Each case keeps one axis and derives the other: y from x as xDiff /
					// AspectRatio, or x from y as yDiff * AspectRatio. Which case applies depends
					// on the axis that changed, which side of its adjacent corner sel now sits on,
					// the larger offset and the corner index.
					if (Shape.AspectRatio.HasValue)
					{
						// Определяем остальные точки, аспект фигуры сохраняется
						var xDiff = GeometryPoints[sel].X - GeometryPoints[selOpp].X;
						var yDiff = GeometryPoints[sel].Y - GeometryPoints[selOpp].Y;
						double xNew = 0, yNew = 0;

						if (e.PropertyName == nameof(PointD.Y))
						{
							var cornerDiff = GeometryPoints[sel].Y - GeometryPoints[line1].Y;

							if (cornerDiff != 0)
							{
								if (cornerDiff > 0)
								{
									if (Math.Abs(xDiff) < Math.Abs(yDiff))
									{
										switch (sel)
										{
											case 0:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 1:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 2:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 3:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
										}
									}
									else
									{
										switch (sel)
										{
											case 0:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 1:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 2:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 3:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
										}
									}
								}
								else
								{
									if (Math.Abs(xDiff) < Math.Abs(yDiff))
									{
										switch (sel)
										{
											case 0:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 1:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 2:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 3:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
										}
									}
									else
									{
										switch (sel)
										{
											case 0:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 1:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 2:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 3:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
										}
									}
								}
							}
						}
						else
						{
							var cornerDiff = GeometryPoints[sel].X - GeometryPoints[line2].X;

							if (cornerDiff != 0)
							{
								if (cornerDiff < 0)
								{
									if (Math.Abs(xDiff) < Math.Abs(yDiff))
									{
										switch (sel)
										{
											case 0:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 1:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 2:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 3:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
										}
									}
									else
									{
										switch (sel)
										{
											case 0:
												xNew = xDiff;
												yNew = xNew / Shape.AspectRatio.Value;
												break;
											case 1:
												xNew = xDiff;
												yNew = xNew / Shape.AspectRatio.Value;
												break;
											case 2:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 3:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
										}
									}
								}
								else
								{
									if (Math.Abs(xDiff) < Math.Abs(yDiff))
									{
										switch (sel)
										{
											case 0:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
											case 1:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 2:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 3:
												xNew = xDiff;
												yNew = xDiff / Shape.AspectRatio.Value;
												break;
										}
									}
									else
									{
										switch (sel)
										{
											case 0:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
											case 1:
												xNew = xDiff;
												yNew = xNew / Shape.AspectRatio.Value;
												break;
											case 2:
												xNew = xDiff;
												yNew = xNew / Shape.AspectRatio.Value;
												break;
											case 3:
												yNew = yDiff;
												xNew = yDiff * Shape.AspectRatio.Value;
												break;
										}
									}
								}
							}
						}

						// Only the magnitude of the derived size is used; the sign of the original
						// offset keeps the corner on the side it was dragged to. Example: ratio 2,
						// opposite corner (0,0), corner dragged to (30,40) on the y-from-x path
						// gives (30,15).
						var finalX = GeometryPoints[selOpp].X + Math.Sign(xDiff) * Math.Abs(xNew);
						GeometryPoints[sel].X = finalX;
						var finalY = GeometryPoints[selOpp].Y + Math.Sign(yDiff) * Math.Abs(yNew);
						GeometryPoints[sel].Y = finalY;
					}

					// Обновляем 2 точки, связанные с выбранной для создания прямоугольника
					GeometryPoints[line1].X = GeometryPoints[selOpp].X;
					GeometryPoints[line1].Y = GeometryPoints[sel].Y;
					GeometryPoints[line2].X = GeometryPoints[sel].X;
					GeometryPoints[line2].Y = GeometryPoints[selOpp].Y;

					// For an ellipse the height follows the width times 1.33: with a width of 100
					// and the top at Y 10, dragging a top corner puts the bottom at 143, while
					// dragging a bottom corner moves the top instead.
					if (Shape.IsEllipse)
					{
						if (GeometryPoints[0] == thisPoint || GeometryPoints[1] == thisPoint)
						{
							var diff = GeometryPoints[1].X - GeometryPoints[0].X;
							var diff2 = diff * 1.33;
							GeometryPoints[3].Y = GeometryPoints[2].Y = GeometryPoints[0].Y + diff2;
						}
						else if (GeometryPoints[2] == thisPoint || GeometryPoints[3] == thisPoint)
						{
							var diff = GeometryPoints[2].X - GeometryPoints[3].X;
							var diff2 = diff * 1.33;
							GeometryPoints[0].Y = GeometryPoints[1].Y = GeometryPoints[2].Y - diff2;
						}
					}

					Bounds = CalcBounds(GeometryPoints);
					var p1 = GeometryPoints[0];
					var p2 = GeometryPoints[1];
					var p3 = GeometryPoints[2];
					var p4 = GeometryPoints[3];
					// double.Epsilon is the smallest positive double, so these tests detect any
					// difference at all; if a drag pushed a corner past its neighbours, the list
					// no longer matches the bounds and is reordered.
					if (Math.Abs(p1.X - Bounds.Left) > double.Epsilon ||
					    Math.Abs(p1.Y - Bounds.Top) > double.Epsilon ||
					    Math.Abs(p2.X - Bounds.Right) > double.Epsilon ||
					    Math.Abs(p2.Y - Bounds.Top) > double.Epsilon ||
					    Math.Abs(p4.X - Bounds.Left) > double.Epsilon ||
					    Math.Abs(p4.Y - Bounds.Bottom) > double.Epsilon ||
					    Math.Abs(p3.X - Bounds.Right) > double.Epsilon ||
					    Math.Abs(p3.Y - Bounds.Bottom) > double.Epsilon)
					{
						SortRectangle();
					}
					_arranging = false;
				}
				if (Shape.HasMiddlePoints)
				{
					// Если это центральная точка
					if (!Shape.IsEllipse && thisPoint.IsMiddle && !Shape.IsRestricted && Shape.IsPolygon)
					{
						// A dragged handle between two polygon corners is split: halfway points
						// towards both neighbours are inserted and the handle itself becomes a
						// corner.
						var selIdx = GeometryPoints.IndexOf(thisPoint);

						var prev = selIdx - 1;
						var next = selIdx + 1;
						if (prev < 0) prev = GeometryPoints.Count - 1;
						if (next >= GeometryPoints.Count) next = 0;

						var prevPoint = GeometryPoints[prev];
						var nextPoint = GeometryPoints[next];

						var newX1 = (prevPoint.X + thisPoint.X) / 2;
						var newY1 = (prevPoint.Y + thisPoint.Y) / 2;
						var newX2 = (nextPoint.X + thisPoint.X) / 2;
						var newY2 = (nextPoint.Y + thisPoint.Y) / 2;

						// В этом случае, следующая точка хвоста проще расчетами
						// поэтому восстанавливаем ее в приоритете
						if (selIdx > next)
						{
							// The higher index is inserted first so the lower one stays valid;
							// selIdx is greater than next only when next wrapped to 0. Example
							// [A,m,B] with m dragged: insert at 2, then at 1, gives [A,n1,m,n2,B].
							GeometryPoints.Insert(selIdx,
								new PointD(newX1, newY1, true) { ZIndex = ZIndex });
							GeometryPoints.Insert(next,
								new PointD(newX2, newY2, true) { ZIndex = ZIndex });
						}
						else
						{
							GeometryPoints.Insert(next,
								new PointD(newX2, newY2, true) { ZIndex = ZIndex });
							GeometryPoints.Insert(selIdx,
								new PointD(newX1, newY1, true) { ZIndex = ZIndex });
						}

						// Clearing the flag here makes the corner block below also run for this
						// point in the same call.
						thisPoint.IsMiddle = false;
					}
					// Если это не центральная точка, то обновляем соседей
					if (!Shape.IsEllipse && !thisPoint.IsMiddle && !Shape.IsRestricted && Shape.IsPolygon)
					{
						if (GeometryPoints.Count(x => !x.IsMiddle) >= Shape.MaxPointCount)
						{
							foreach (var p in GeometryPoints.Where(x => x.IsMiddle)) p.IsEditable = true;
						}

						// Neighbouring corners sit two places away and their shared handles one
						// place away, all wrapping around the closed polygon; the handles are
						// moved under _arranging so this does not split them into corners.
						_arranging = true;
						var idx = GeometryPoints.IndexOf(thisPoint);
						var p1Idx = idx - 2;
						var p2Idx = idx + 2;
						if (p1Idx < 0) p1Idx = GeometryPoints.Count + p1Idx;
						if (p2Idx >= GeometryPoints.Count) p2Idx -= GeometryPoints.Count;
						var p1 = GeometryPoints[p1Idx];
						var p2 = GeometryPoints[p2Idx];
						var p1X = (p1.X + thisPoint.X) / 2;
						var p1Y = (p1.Y + thisPoint.Y) / 2;
						var p2X = (p2.X + thisPoint.X) / 2;
						var p2Y = (p2.Y + thisPoint.Y) / 2;
						var middle1Idx = idx - 1;
						var middle2Idx = idx + 1;
						if (middle1Idx < 0) middle1Idx = GeometryPoints.Count - 1;
						if (middle2Idx >= GeometryPoints.Count) middle2Idx = 0;

						GeometryPoints[middle1Idx].X = p1X;
						GeometryPoints[middle1Idx].Y = p1Y;
						GeometryPoints[middle2Idx].X = p2X;
						GeometryPoints[middle2Idx].Y = p2Y;
						_arranging = false;
					}

					// Если это центральная точка и мы можем перемещать свои точки
					if (!Shape.IsEllipse && thisPoint.IsMiddle && !Shape.IsRestricted && !Shape.IsPolygon)
					{
						// Same split as for polygons, applied to an open line; handles never sit
						// at the ends of a line.
						var selIdx = GeometryPoints.IndexOf(thisPoint);

						var prev = selIdx - 1;
						var next = selIdx + 1;
						if (prev < 0) prev = GeometryPoints.Count - 1;
						if (next >= GeometryPoints.Count) next = 0;

						var prevPoint = GeometryPoints[prev];
						var nextPoint = GeometryPoints[next];

						var newX1 = (prevPoint.X + thisPoint.X) / 2;
						var newY1 = (prevPoint.Y + thisPoint.Y) / 2;
						var newX2 = (nextPoint.X + thisPoint.X) / 2;
						var newY2 = (nextPoint.Y + thisPoint.Y) / 2;

						// В этом случае, следующая точка хвоста проще расчетами
						// поэтому восстанавливаем ее в приоритете
						if (selIdx > next)
						{
							GeometryPoints.Insert(selIdx,
								new PointD(newX1, newY1, true) { ZIndex = ZIndex });
							GeometryPoints.Insert(next,
								new PointD(newX2, newY2, true) { ZIndex = ZIndex });
						}
						else
						{
							GeometryPoints.Insert(next,
								new PointD(newX2, newY2, true) { ZIndex = ZIndex });
							GeometryPoints.Insert(selIdx,
								new PointD(newX1, newY1, true) { ZIndex = ZIndex });
						}

						thisPoint.IsMiddle = false;
					}


					// Если это не центральная точка, то меняем положение центральных точек соседей
					if (!Shape.IsEllipse && !thisPoint.IsMiddle && !Shape.IsRestricted && !Shape.IsPolygon)
					{
						if (GeometryPoints.Count(x => !x.IsMiddle) >= Shape.MaxPointCount)
						{
							foreach (var p in GeometryPoints.Where(x => x.IsMiddle)) p.IsEditable = true;
						}

						_arranging = true;
						var idx = GeometryPoints.IndexOf(thisPoint);
						var p1Idx = idx - 2;
						var p2Idx = idx + 2;
						// Open lines do not wrap: the first corner only has a following handle and
						// the last only a preceding one, so just that side is recentred.
						if (p1Idx < 0)
						{
							var p2 = GeometryPoints[p2Idx];
							var p2X = (p2.X + thisPoint.X) / 2;
							var p2Y = (p2.Y + thisPoint.Y) / 2;
							var middle2Idx = idx + 1;

							GeometryPoints[middle2Idx].X = p2X;
							GeometryPoints[middle2Idx].Y = p2Y;
						}
						else if (p2Idx >= GeometryPoints.Count)
						{
							var p1 = GeometryPoints[p1Idx];
							var p1X = (p1.X + thisPoint.X) / 2;
							var p1Y = (p1.Y + thisPoint.Y) / 2;

							var middle1Idx = idx - 1;

							GeometryPoints[middle1Idx].X = p1X;
							GeometryPoints[middle1Idx].Y = p1Y;
						}
						else
						{
							var p1 = GeometryPoints[p1Idx];
							var p2 = GeometryPoints[p2Idx];
							var p1X = (p1.X + thisPoint.X) / 2;
							var p1Y = (p1.Y + thisPoint.Y) / 2;
							var p2X = (p2.X + thisPoint.X) / 2;
							var p2Y = (p2.Y + thisPoint.Y) / 2;
							var middle1Idx = idx - 1;
							var middle2Idx = idx + 1;

							GeometryPoints[middle1Idx].X = p1X;
							GeometryPoints[middle1Idx].Y = p1Y;
							GeometryPoints[middle2Idx].X = p2X;
							GeometryPoints[middle2Idx].Y = p2Y;
						}

						_arranging = false;
					}

					// Не даем создаваться новым точкам, если достигнут лимит
					if (GeometryPoints.Count(x => !x.IsMiddle) >= Shape.MaxPointCount)
					{
						// Once the corner count reaches MaxPointCount, every handle is made
						// non-editable, which also overrides handles set editable earlier in this
						// call.
						foreach (var p in GeometryPoints.Where(x => x.IsMiddle)) p.IsEditable = false;
					}

					Bounds = CalcBounds(GeometryPoints);
				}
			}
		}

		/// <summary>
		/// Min and Max throw on an empty list, so callers need at least one point. Example: points
		/// (10,5) and (30,25) give X 10, Y 5, Width 20, Height 20.
		/// </summary>
		private static Rect CalcBounds([NotNull] [ItemNotNull] IReadOnlyList<PointD> points)
		{
			var singleY = points.Min(p => p.Y);
			var singleX = points.Min(p => p.X);
			var singleY2 = points.Max(p => p.Y);
			var singleX2 = points.Max(p => p.X);
			return new Rect()
			{
				X = singleX,
				Y = singleY,
				Width = singleX2 - singleX,
				Height = singleY2 - singleY
			};
		}

		/// <summary>
		/// Corners are found by exact match with the extreme coordinates, so First throws unless
		/// the four points form an axis-aligned rectangle.
		/// </summary>
		private void SortRectangle()
		{
			var top = GeometryPoints.Min(p => p.Y);
			var left = GeometryPoints.Min(p => p.X);
			var bottom = GeometryPoints.Max(p => p.Y);
			var right = GeometryPoints.Max(p => p.X);

			var pointA = GeometryPoints.First(p => SafeCompare(p.X, left) && SafeCompare(p.Y, top));
			var pointB = GeometryPoints.First(p => SafeCompare(p.X, right) && SafeCompare(p.Y, top));
			var pointC = GeometryPoints.First(p => SafeCompare(p.X, left) && SafeCompare(p.Y, bottom));
			var pointD = GeometryPoints.First(p => SafeCompare(p.X, right) && SafeCompare(p.Y, bottom));

			// All coordinates are copied out before any write, because the writes go to the same
			// point objects that were looked up; writing directly could overwrite a value before
			// it is read. pointD, the bottom-right corner, goes to index 2 and pointC, the
			// bottom-left corner, goes to index 3.
			var a_x = pointA.X;
			var b_x = pointB.X;
			var c_x = pointD.X;
			var d_x = pointC.X;

			var a_y = pointA.Y;
			var b_y = pointB.Y;
			var c_y = pointD.Y;
			var d_y = pointC.Y;

			GeometryPoints[0].X = a_x;
			GeometryPoints[1].X = b_x;
			GeometryPoints[2].X = c_x;
			GeometryPoints[3].X = d_x;

			GeometryPoints[0].Y = a_y;
			GeometryPoints[1].Y = b_y;
			GeometryPoints[2].Y = c_y;
			GeometryPoints[3].Y = d_y;
		}

		/// <summary>
		/// Inserts a corner halfway between SelectedLine and the point after it; nothing happens if
		/// SelectedLine is not in the collection.
		/// </summary>
		private void AddPoint()
		{
			var idx = GeometryPoints.IndexOf(SelectedLine);
			if (idx == -1) return;
			var p1 = GeometryPoints[idx];
			// SelectedLine must not be the last point, since idx + 1 is not wrapped.
			var p2 = GeometryPoints[idx + 1];
			var newOne =
				new PointD((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, false) { ZIndex = this.ZIndex };

			GeometryPoints.Insert(idx + 1, newOne);
		}

		public void RemoveMiddlePoints()
		{
			// The matches are copied to a list first, because removing from the collection while
			// enumerating the Where query over it would throw. Each removal fires the Remove
			// notification, which unhooks the point and recomputes Bounds.
			var middlePoints = GeometryPoints.Where(x => x.IsMiddle).ToList();
			foreach (var pointD in middlePoints)
			{
				GeometryPoints.Remove(pointD);
			}
		}

		/// <summary>
		/// Any two different doubles differ by at least double.Epsilon, so this is true only when a
		/// and b are equal.
		/// </summary>
		private static bool SafeCompare(double a, double b)
		{
			return Math.Abs(a - b) < double.Epsilon;
		}
	}
}
