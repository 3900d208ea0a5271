/*
 * Builds an XHTML chart area for four instruction methods from three template files that are
 * loaded once, when the shared instance is first created. GetChartArea copies the skeleton div and
 * hands the copy to AddChartGraph and then AddChartTable. Each of those fills its own copied
 * template and swaps it in for a placeholder span in the skeleton. The graph receives cumulative
 * percentages, which fix where each pie slice ends. The table receives the raw sums and plain
 * percentages. Every stage wraps its failure in a GarbeLor that carries the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class InstructionFieldChartProvider : XamlEngine
    {
        #region Data

        /// <summary>
        /// Created on the first read of Instance and reused after that, so the template files are
        /// read from disk only once per process.
        /// </summary>
        private static InstructionFieldChartProvider myInstance;

        /// <summary>
        /// Resolved against the process's current working directory when the instance is
        /// constructed, not against the executable's folder.
        /// </summary>
        readonly string myDataDirectory = new System.IO.DirectoryInfo("Data\\SanTraining\\InstructionFields").FullName;
        private string myChartChartAreaFilePath = null;
        private string myChartGraphFilePath = null;
        private string myChartTableFilePath = null;

        private XElement myChartChartAreaData = null;
        private XElement myChartGraphData = null;
        private XElement myChartTableData = null;

        /// <summary>
        /// Fixed positions of the four methods in the sums list, so callers must pass at least four
        /// values in the order Seminar, Training, Fallbeispiele, Test.
        /// </summary>
        private static class InstructionFieldMehtods
        {
            public static int Seminar
            { get { return 0; } }

            public static int Training
            { get { return 1; } }

            public static int Fallbeispiele
            { get { return 2; } }

            public static int Test
            { get { return 3; } }
        }

        #endregion

        // supress default constructor for noncreatability
        private InstructionFieldChartProvider()
        {
            myChartChartAreaFilePath = string.Format("{0}\\{1}.xhtml", myDataDirectory, "InstructionFieldChartAreaTemplate");
            myChartGraphFilePath = string.Format("{0}\\{1}.xaml", myDataDirectory, "InstructionFieldChartGraphTemplate");
            myChartTableFilePath = string.Format("{0}\\{1}.xhtml", myDataDirectory, "InstructionFieldChartTableTemplate");

            // Paths must be set before loading, because LoadData reads the three files through
            // these fields.
            LoadData();
        }

        // a function that keeps creation under control.  We could allow
        // public instantiation if we wanted.
        public static InstructionFieldChartProvider Instance
        {
            // The first caller pays for the template loading, and any load error surfaces here as
            // a GarbeLor.
            get { if (myInstance == null) myInstance = new InstructionFieldChartProvider(); return myInstance; }
        }

        /// <summary>
        /// Returns a new element on every call, because each stage works on copies and the loaded
        /// templates are never changed.
        /// </summary>
        public XElement GetChartArea(List<double> theMethodSums)
        {
            try
            {
                XElement chartArea = Instance.CreateChartAreaSkeleton();
                Instance.AddChartGraph(chartArea, theMethodSums);
                Instance.AddChartTable(chartArea, theMethodSums);
                return chartArea;
            }
            catch (Exception inner)
            {
                throw new GarbeLor(string.Format("Get instruction field chart ChartArea failed."), inner);
            }
        }

        private XElement CreateChartAreaSkeleton()
        {
            try 
	        {
                // The area template must contain exactly one XHTML div, otherwise Single throws;
                // the div is copied so the next call starts from an unchanged template.
                return new XElement(myChartChartAreaData.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").Single());
	        }
	        catch (Exception inner)
	        {
		        throw new GarbeLor(string.Format("Create instruction field chart ChartArea skeleton based on template file '{0}' failed.", myChartChartAreaFilePath), inner);
	        }
        }
        private void AddChartGraph(XElement theSkeleton, List<double> theMethodSums)
        {
            try
            {
                // Cumulative values give each slice's end point, e.g. sums [2,6,2,0] become
                // [20,80,100,100].
                List<double> methodPercentages = GetCumulatedPercentagesOfValues(theMethodSums);

                InstructionFieldChartXamlEngine graph = new InstructionFieldChartXamlEngine(methodPercentages);
                // Copying the canvas keeps the loaded graph template reusable; it must contain
                // exactly one WPF Canvas.
                XElement graphCanvas = new XElement(myChartGraphData.Descendants(WpfNamespace + "Canvas").Single());

                // Each Path needs a Tag attribute or the lookup throws; paths with other tags keep
                // their template geometry.
                foreach (XElement aPiePath in graphCanvas.Descendants(WpfNamespace + "Path"))
                {
                    if (aPiePath.Attribute("Tag").Value == "Seminar")
                        graph.UpdateChartPie(aPiePath, InstructionFieldMehtods.Seminar);
                    if (aPiePath.Attribute("Tag").Value == "Training")
                        graph.UpdateChartPie(aPiePath, InstructionFieldMehtods.Training);
                    if (aPiePath.Attribute("Tag").Value == "Fallbeispiele")
                        graph.UpdateChartPie(aPiePath, InstructionFieldMehtods.Fallbeispiele);
                    if (aPiePath.Attribute("Tag").Value == "Test")
                        graph.UpdateChartPie(aPiePath, InstructionFieldMehtods.Test);
                }

                // Exactly one span must read the graph placeholder, and its parent element, not
                // the span itself, is replaced by the drawing.
                theSkeleton.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "span")
                    .Where(aSpan => aSpan.Value == "{{InstructionFieldChartGraph}}")
                    .Single().Parent.ReplaceWith(graph.GetDrawing(graphCanvas));
            }
            catch (Exception inner)
            {
                throw new GarbeLor(string.Format("Create filled instruction field chart table based on template file '{0}' failed.", myChartTableFilePath), inner);
            }
        }
        private void AddChartTable(XElement theSkeleton, List<double> theMethodSums)
        {
            try
            {
                // The table shows each method's own share, not the running total, e.g. sums
                // [2,6,2,0] give [20,60,20,0].
                List<double> methodPercentages = GetPercentagesOfValues(theMethodSums);
                XElement table = new XElement(myChartTableData.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").Single());
                foreach (XElement aSpan in table.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "span"))
                {
                    // Sums use the current culture's number format; percentages go through
                    // Math.Round, whose default rounds halves to even, so 12.5 shows as "12 %".
                    if (aSpan.Value == "{{TrainingUnits-Seminar}}")
                        aSpan.Value = string.Format("{0} {1}", theMethodSums[InstructionFieldMehtods.Seminar].ToString(), "US");
                    if (aSpan.Value == "{{Percentage-Seminar}}")
                        aSpan.Value = string.Format("{0} {1}", Math.Round(methodPercentages[InstructionFieldMehtods.Seminar]).ToString(), "%");
                    if (aSpan.Value == "{{TrainingUnits-Training}}")
                        aSpan.Value = string.Format("{0} {1}", theMethodSums[InstructionFieldMehtods.Training].ToString(), "US");
                    if (aSpan.Value == "{{Percentage-Training}}")
                        aSpan.Value = string.Format("{0} {1}", Math.Round(methodPercentages[InstructionFieldMehtods.Training]).ToString(), "%");
                    if (aSpan.Value == "{{TrainingUnits-Fallbeispiel}}")
                        aSpan.Value = string.Format("{0} {1}", theMethodSums[InstructionFieldMehtods.Fallbeispiele].ToString(), "US");
                    if (aSpan.Value == "{{Percentage-Fallbeispiel}}")
                        aSpan.Value = string.Format("{0} {1}", Math.Round(methodPercentages[InstructionFieldMehtods.Fallbeispiele]).ToString(), "%");                       
                    if (aSpan.Value == "{{TrainingUnits-Test}}")
                        aSpan.Value = string.Format("{0} {1}", theMethodSums[InstructionFieldMehtods.Test].ToString(), "US");
                    if (aSpan.Value == "{{Percentage-Test}}")
                        aSpan.Value = string.Format("{0} {1}", Math.Round(methodPercentages[InstructionFieldMehtods.Test]).ToString(), "%");
                }

                theSkeleton.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "span")
                    .Where(aSpan => aSpan.Value == "{{InstructionFieldChartTable}}")
                    .Single().Parent.ReplaceWith(table);
            }
            catch (Exception inner)
            {
                throw new GarbeLor(string.Format("Create filled instruction field chart table based on template file '{0}' failed.", myChartTableFilePath), inner);
            }
        }
        /// <summary>
        /// Each result is that value's share of the total in percent; with an all-zero list every
        /// entry becomes NaN from 0/0.
        /// </summary>
        private List<double> GetPercentagesOfValues(List<double> theValues)
        {
            List<double> aCumulatedPercentages = new double[theValues.Count].ToList();
            for (int index = 0; index < theValues.Count; index++)
            {
                if (index != 0)
                    aCumulatedPercentages[index] = aCumulatedPercentages[index-1];

                // Assignment overwrites whatever the previous step copied in, so the result holds
                // plain shares.
                aCumulatedPercentages[index] = theValues[index] *100 / theValues.Sum();
            }
            return aCumulatedPercentages;
        }
        
        /// <summary>
        /// The running total of shares in percent, so the last entry reaches 100 when all values
        /// are non-negative.
        /// </summary>
        private List<double> GetCumulatedPercentagesOfValues(List<double> theValues)
        {
            List<double> aCumulatedPercentages = new double[theValues.Count].ToList();
            for (int index = 0; index < theValues.Count; index++)
            {
                if (index != 0)
                    aCumulatedPercentages[index] = aCumulatedPercentages[index-1];

                // Adds this value's share to the copied previous total, e.g. [2,6,2,0] gives 20,
                // 20+60=80, 80+20=100, 100+0=100.
                aCumulatedPercentages[index] += theValues[index] *100 / theValues.Sum();
            }
            return aCumulatedPercentages;
        }

        private void LoadData()
        {
            try
            {
                // Any missing or malformed file aborts the load, so the constructor, and with it
                // Instance, throws.
                myChartChartAreaData = XElement.Load(myChartChartAreaFilePath);
                myChartGraphData = XElement.Load(myChartGraphFilePath);
                myChartTableData = XElement.Load(myChartTableFilePath);
            }
            catch (Exception inner)
            {
                throw new GarbeLor(string.Format("Load instruction field chart data files '{0}\\InstructionField*.*' failed.", myDataDirectory), inner);
            }
        }
    }
}
