using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region body figure: the lists of the body data, the picked items on the figure

        /// <summary>
        /// The lists are filled once; with nothing picked the figure shows the body alone.
        /// </summary>
        private void myBodyFigurePanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            if (myBodyRegionsListBox.ItemsSource != null) return;

            myBodyRegionsListBox.ItemsSource = GarralioManProvider.Instance.BodyRegions;
            myBodyPartsListBox.ItemsSource = GarralioManProvider.Instance.BodyParts;
            myBodyOrgansListBox.ItemsSource = GarralioManProvider.Instance.BodyOrgans;
            myFracturesListBox.ItemsSource = GarralioManProvider.Instance.Fractures;
            myPositionsListBox.ItemsSource = GarralioManProvider.Instance.Positions;
            myPositionDiagnosesListBox.ItemsSource = GarralioManProvider.Instance.PositionDiagnoses;
            DrawBodyFigure();
        }

        private void myBodyFigureListBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            DrawBodyFigure();
        }

        /// <summary>
        /// On the 200 x 280 figure: the body (the region "allgemein") in the engine's grey, the
        /// picked regions and parts in the injury's area colour and the organs in its colour, each
        /// with its marker points as crosshairs; then the markers of the picked fractures (both
        /// sides) and positions, which hover and click colour through their marker tag data; a
        /// click on a position marker also opens its popup.
        /// </summary>
        private void DrawBodyFigure()
        {
            GarralioManXamlEngine aEngine = new GarralioManXamlEngine();

            myBodyFigureCanvas.Children.Clear();
            AddBodyFigurePath(aEngine.GetDrawing("Region", "allgemein"), Brushes.Gainsboro, null);
            AddBodyFigureDrawings(aEngine, "Region", myBodyRegionsListBox.SelectedItems, GarralioManProvider.Instance.GetDefectAreaColor("Verletzung"));
            AddBodyFigureDrawings(aEngine, "Part", myBodyPartsListBox.SelectedItems, GarralioManProvider.Instance.GetDefectAreaColor("Verletzung"));
            AddBodyFigureDrawings(aEngine, "Organ", myBodyOrgansListBox.SelectedItems, GarralioManProvider.Instance.GetDefectColor("Verletzung"));
            foreach (Rectangle aMarker in aEngine.GetFractureMarkerDrawings(myFracturesListBox.SelectedItems, null, true))
                myBodyFigureCanvas.Children.Add(aMarker);
            foreach (Rectangle aMarker in aEngine.GetPositionMarkerDrawings(myPositionsListBox.SelectedItems, "Titles", QualificationProvider.Instance.DefaultQualificationId, true))
                AddBodyFigurePositionMarker(aMarker);
            foreach (Rectangle aMarker in aEngine.GetPositionMarkerDrawings(myPositionDiagnosesListBox.SelectedItems, "Diagnoses", QualificationProvider.Instance.DefaultQualificationId, true))
                AddBodyFigurePositionMarker(aMarker);
        }

        /// <summary>
        /// The marker's popup gets the procedure of the position its ToolTip names, for the tab's
        /// qualification, at scale 2 (403 x 560), so the text keeps a readable width.
        /// </summary>
        private void AddBodyFigurePositionMarker(Rectangle theMarker)
        {
            GarralioManPositionMarkerTagData aTagData = (GarralioManPositionMarkerTagData)theMarker.Tag;

            aTagData.SetPopupDocument((string)theMarker.ToolTip, QualificationProvider.Instance.DefaultQualificationId, 2);
            aTagData.MarkerPopup.PlacementTarget = theMarker;
            theMarker.MouseLeftButtonUp += myBodyFigurePositionMarker_MouseLeftButtonUp;
            myBodyFigureCanvas.Children.Add(theMarker);
        }

        private void myBodyFigurePositionMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs theEventArguments)
        {
            ((GarralioManPositionMarkerTagData)((Rectangle)sender).Tag).MarkerPopup.IsOpen = true;
        }

        private void AddBodyFigureDrawings(GarralioManXamlEngine theEngine, string theClass, IList theTitles, string theColor)
        {
            AddBodyFigurePath(theEngine.GetDrawings(theClass, theTitles), (Brush)new BrushConverter().ConvertFromInvariantString(theColor), null);
            foreach (string aTitle in theTitles)
                AddBodyFigurePath(theEngine.GetInscribing(theClass, aTitle), null, Brushes.Black);
        }

        private void AddBodyFigurePath(XElement theGeometry, Brush theFill, Brush theStroke)
        {
            myBodyFigureCanvas.Children.Add(new Path { Data = (Geometry)XamlReader.Parse(theGeometry.ToString()), Fill = theFill, Stroke = theStroke });
        }

        #endregion
    }
}
