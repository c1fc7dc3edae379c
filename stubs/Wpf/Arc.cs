// Stand-in for the Blend drawing library behind the XAML prefix ed: (xmlns
// http://schemas.microsoft.com/expression/2010/drawing), which can't be had here: the Arc shape,
// an arc band between StartAngle and EndAngle (degrees, clockwise from the top) of ArcThickness.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public enum UnitType
    {
        Pixel,
        Percent
    }

    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = Register("StartAngle", 0.0);
        public static readonly DependencyProperty EndAngleProperty = Register("EndAngle", 90.0);
        public static readonly DependencyProperty ArcThicknessProperty = Register("ArcThickness", 0.0);
        public static readonly DependencyProperty ArcThicknessUnitProperty = Register("ArcThicknessUnit", UnitType.Pixel);

        private static DependencyProperty Register(string name, object defaultValue)
        {
            return DependencyProperty.Register(name, defaultValue.GetType(), typeof(Arc),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }
        public double EndAngle { get { return (double)GetValue(EndAngleProperty); } set { SetValue(EndAngleProperty, value); } }
        public double ArcThickness { get { return (double)GetValue(ArcThicknessProperty); } set { SetValue(ArcThicknessProperty, value); } }
        public UnitType ArcThicknessUnit { get { return (UnitType)GetValue(ArcThicknessUnitProperty); } set { SetValue(ArcThicknessUnitProperty, value); } }

        /// <summary>
        /// The arc takes the room it is given, so its geometry follows the size it is laid out at.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width, double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double outer = Math.Min(RenderSize.Width, RenderSize.Height) / 2;
                if (outer <= 0)
                    return Geometry.Empty;
                double thickness = ArcThicknessUnit == UnitType.Percent ? outer * ArcThickness : ArcThickness;
                double inner = Math.Max(0, outer - thickness);
                Point center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
                double sweep = EndAngle - StartAngle;

                if (Math.Abs(sweep) >= 360)
                    return new CombinedGeometry(GeometryCombineMode.Exclude,
                        new EllipseGeometry(center, outer, outer), new EllipseGeometry(center, inner, inner));

                bool isLarge = Math.Abs(sweep) > 180;
                SweepDirection forward = sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection back = sweep >= 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                PathFigure figure = new PathFigure { StartPoint = PointAt(center, outer, StartAngle), IsClosed = true };
                figure.Segments.Add(new ArcSegment(PointAt(center, outer, EndAngle), new Size(outer, outer), 0, isLarge, forward, true));
                figure.Segments.Add(new LineSegment(PointAt(center, inner, EndAngle), true));
                figure.Segments.Add(new ArcSegment(PointAt(center, inner, StartAngle), new Size(inner, inner), 0, isLarge, back, true));
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
        }
    }
}
