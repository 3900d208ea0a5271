/*
 * Fills a donut chart's WPF path templates with arc geometry taken from cumulative percentages,
 * then wraps the finished canvas for output. A provider constructs it with the running percentages
 * and calls UpdateChartPie once for each tagged path, passing the slice's index. That call edits
 * the path in place, so the canvas holding the path is already updated when GetDrawing is called.
 * Numbers are written with invariant formatting, so XAML gets dot decimal separators whatever the
 * machine's culture is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class InstructionFieldChartXamlEngine : XamlEngine
    {
        #region Data

        /// <summary>
        /// Running totals, so the entry at an index marks where that slice's arc ends, e.g. index 1
        /// of [20,80,100,100] uses 80.
        /// </summary>
        private List<double> CumulatedMethodPercentages { get; set; }
        private double Radius { get; set; }
        private string StrokeThickness { get; set; }

        #endregion

        public InstructionFieldChartXamlEngine(List<double> theCumulatedMethodPercentages)
        {
            CumulatedMethodPercentages = theCumulatedMethodPercentages;
            Radius = 80;
            StrokeThickness = "70";
        }

        /// <summary>
        /// Edits the given path in place and returns the same element; the path must have a
        /// StrokeThickness attribute.
        /// </summary>
        public XElement UpdateChartPie(XElement thePiePath, int thePieIndex)
        {
            // A fresh factory per slice, set only with the radius and this slice's cumulative
            // percentage, supplies all arc values written below.
            GarralioDonutsChartPieFactory donut = new GarralioDonutsChartPieFactory();
            donut.Radius = Radius;
            donut.Percentage = CumulatedMethodPercentages[thePieIndex];

            thePiePath.Attribute("StrokeThickness").Value = StrokeThickness;
            // Matches by element name among all descendants, so property elements nested at any
            // depth are updated and others are left alone.
            foreach (XElement aPieElement in thePiePath.Descendants())
            {
                if (aPieElement.Name == WpfNamespace + "PathFigure")
                    aPieElement.Attribute("StartPoint").Value = donut.ArcStartPoint.ToString(CultureInfo.InvariantCulture.NumberFormat);
                if (aPieElement.Name == WpfNamespace + "ArcSegment.Point")
                    aPieElement.Value = donut.ArcEndPoint.ToString(CultureInfo.InvariantCulture.NumberFormat);
                if (aPieElement.Name == WpfNamespace + "ArcSegment.Size")
                    aPieElement.Value = donut.ArcSize.ToString(CultureInfo.InvariantCulture.NumberFormat);
                if (aPieElement.Name == WpfNamespace + "ArcSegment.RotationAngle")
                    aPieElement.Value = donut.ArcRotationAngle.ToString(CultureInfo.InvariantCulture.NumberFormat);
                if (aPieElement.Name == WpfNamespace + "ArcSegment.IsLargeArc")
                    aPieElement.Value = donut.ArcIsLargeArc.ToString(CultureInfo.InvariantCulture.NumberFormat);
                if (aPieElement.Name == WpfNamespace + "ArcSegment.SweepDirection")
                    aPieElement.Value = donut.ArcSweepDirection.ToString();
            }
            return thePiePath;
        }

        /// <summary>
        /// Adds the graph to the element returned by the base DrawingContainer and returns that
        /// element.
        /// </summary>
        public XElement GetDrawing(XElement theValueGraph)
        {
            XElement drawingContainer = this.DrawingContainer;
            drawingContainer.Add(theValueGraph);
            return drawingContainer;
        }
    }
}
