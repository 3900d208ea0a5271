/*
 * Renders each weather report listed by the weather provider into a 120 by 80 PNG clipart and
 * records each one in a "Weathers" register. The register is opened before the loop and closed
 * after it. An exception on any report skips the remaining reports and CloseRegister, logs all
 * messages and sets the shared Cancel flag, which Create returns negated.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.IO;
    using System.Xml.Linq;

    public class WeatherClipartsCreator : ClipartCreator {
        public WeatherClipartsCreator(DataCreationController theController)
            : base(theController) {
            }

        public bool Create() {
            this.ProtocolTaskStart("Create Weather Cliparts");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Weather Cliparts");

            return !this.Controller.WorkerEventArguments.Cancel;
            }

        private void CreateTaskArtefacts() {
            try {
                // Both placeholders use argument 0, so the report count appears twice in the
                // message.
                this.ProtocolMajorAction(string.Format("- create {0}'D weather clipart files based on {0}'D weather reports", WeatherProvider.Instance.ReportIds.Count.ToString()));

                this.OpenRegister("Weathers");

                foreach (var reportId in WeatherProvider.Instance.ReportIds) {
                    var xamlData = this.GetWeatherXamlData(reportId);

                    this.CreateClipartFile(reportId, xamlData);
                    }

                this.CloseRegister();
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create weather clipart files failed:{0}", this.ConcatenateExceptionMessages(e)));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        private XElement GetWeatherXamlData(string theReportId) {
            this.ProtocolNormalAction(string.Format("- get weather report '{0}' XAML data", theReportId));

            return WeatherProvider.Instance.GetReport(theReportId);
            }

        private void CreateClipartFile(string theReportId, XElement theXamlData) {
            var filePath = this.CreateClipartFilePath(theReportId);
           
            this.ProtocolNormalAction(string.Format("- create clipart file '{0}'", filePath));

            // The register entry is added before the image is rendered. For id "Sunny", it holds
            // the id, the key "Weather::Sunny" and the bare file name.
            this.AddToRegister(theReportId, string.Format("Weather::{0}", theReportId), Path.GetFileName(filePath));
            new ImageFactory().ConvertXamlToImageByStaThread(theXamlData, new FileInfo(filePath), 120.0, 80.0);
            }

        private string CreateClipartFilePath(string theReportId) {
            // For id "Sunny", this gives "Weather-Sunny--120x080.png". The relative folder is
            // resolved to an absolute path against the current directory.
            return Path.GetFullPath(string.Format("..\\..\\Sf-Images\\Data\\Cliparts\\Images\\Weather-{0}--120x080.png", theReportId));
            }
        }
    }
