/*
 * Creates the location icon files. It first builds icons from the "Notfallort" templates, then
 * writes placeholder icons for every location in the locations data that has no template of its
 * own, and finally closes the register. Any failure along this path is logged and sets the
 * controller's shared Cancel flag, which Create reports as false.
 */
namespace TorneNex.SymeLix
{
    using System;
    using System.Linq;
    using System.Drawing;
    using System.IO;
    using System.Xml.Linq;


    public class LocationsIconsCreator : IconCreator
    {
        public LocationsIconsCreator(DataCreationController theController) : base(theController)
        {
        }

        public Boolean Create()
        {
            this.ProtocolTaskStart("Create Locations Icons");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Locations Icons");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                this.CreateTemplateBasedIconFiles("Notfallort");
                this.CreatePlaceholderIconFiles();
                // The register is closed only after both kinds of icon files have been created,
                // and it is skipped if either step throws.
                this.CloseRegister();
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(String.Format("- create location icon files failed:{0}", this.ConcatenateExceptionMessages(exception)));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private void CreatePlaceholderIconFiles()
        {
            System.Drawing.Bitmap bitmap = null;
            try
            {
                // The relative path is resolved against the current working directory.
                var placeholderTemplateFileInfo = new FileInfo("..\\..\\Sf-Pictures\\Icons\\Templates\\Notfallort-Placeholder.png");
                this.ProtocolNormalAction(String.Format("- get location icon placeholder bitmap based on template file '{0}'",
                    placeholderTemplateFileInfo.FullName));
                // One bitmap is loaded and reused for every placeholder, then disposed once in
                // finally.
                bitmap = IconFactory.GetBitmap(placeholderTemplateFileInfo.FullName);

                foreach (var name in MedicalRecordProvider.Instance.LocationsData.Elements("Notfallort").Select(aItem => aItem.Attribute("Name").Value).ToArray())
                {
                    // A location that has its own template already received an icon from the
                    // template-based step, so no placeholder is written for it.
                    if (File.Exists(String.Format("..\\..\\Sf-Pictures\\Icons\\Templates\\Notfallort-{0}.png", name)))
                    {
                        continue;
                    }

                    this.CreatePlaceholderIconFiles(bitmap, String.Format("Notfallort-{0}", name));
                }
            }
            catch (Exception exception)
            {
                // Wrapping the failure lets CreateTaskArtefacts log it with the inner messages and
                // cancel.
                throw new GarbeLor(String.Format("Create location placeholder icon files failed."), exception);
            }
            finally
            {
                if (bitmap != null) bitmap.Dispose();
            }
        }
    }
}
