/*
 * Computes the values a WPF ArcSegment needs to draw one donut-chart slice covering a percentage
 * of a circle with a given radius. The circle sits in a square of side 2·Radius with Center at
 * (Radius, Radius). The arc always starts at the left edge (0, Radius) and runs clockwise to an
 * end point derived from Percentage. Percentage and Radius can only be set from outside and are
 * read again on every get, so each Arc property reflects the latest values.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace TorneNex.SymeLix
{
    public class GarralioDonutsChartPieFactory
    {
        #region public properties
        public Double Percentage
        {
            private get;
            set;
        }

        public Double Radius
        {
            private get;
            set;
        }

        #region Arc properties
        public Point ArcStartPoint
        {
            get
            {
                return new Point(0, Radius);
            }
        }

        public Point ArcEndPoint
        {
            get
            {
                return EndPoint;
            }
        }

        public Size ArcSize
        {
            get
            {
                return new Size(Radius, Radius);
            }
        }

        public double ArcRotationAngle
        {
            get
            {
                return 0.0;
            }
        }

        public bool ArcIsLargeArc
        {
            get
            {
                return IsLarge;
            }
        }

        public SweepDirection ArcSweepDirection
        {
            get
            {
                return SweepDirection.Clockwise;
            }
        }
        #endregion
        #endregion

        #region private properties
        private Point EndPoint
        {
            get {
                // Subtracting 180 measures the slice from the left-edge start point; with y
                // pointing down, 25 percent gives an angle of -90 and an end point of (Radius, 0),
                // the top of the circle.
                double anAngle = Angle - 180;
                return CalculateCircleCoordinates(Center, Radius, anAngle);
            }
        }

        private Boolean IsLarge
        {
            get
            {
                // Above 50 percent the slice spans more than half the circle, so the arc has to
                // take the long way round.
                if (Percentage > 50) return true;
                return false;
            }
        }

        private Point Center
        {
            get
            {
                return new Point(Radius, Radius);
            }
        }

        private double Angle
        {
            get {
                double anAngle = 360.0 * (Percentage / 100.0);
                // A full 360 degrees would put the end point on the start point, so 100 percent,
                // or more, stops just short of it.
                if (anAngle > 359.99) return 359.99;
                return anAngle;
            } 
        }
        #endregion

        #region privateMethods
        private Point CalculateCircleCoordinates(Point theCenter, double theRadius, double theAngle)
        {
            double anAngle = (theAngle * Math.PI) / 180;
            return new Point(theCenter.X + theRadius * Math.Cos(anAngle), theCenter.Y + theRadius * Math.Sin(anAngle));
        }
        #endregion
    }
}
