/*
 * Hands out WPF Image controls for application icons through one lazily created shared instance.
 * Most properties point GetIcon at a PNG below Data/Images through a siteoforigin pack URI, which
 * resolves against the folder the application runs from. GarralioManIcon and PositionsIcon instead
 * parse XAML into an Image. No getter caches its result: each read builds a new Image, so each
 * caller gets its own control that it can place in its own parent.
 */
#region Using Directives

using System;
using System.Xml.Linq;

using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

using TorneNex.SymeLix;

#endregion

namespace TorneNex.SymeLix
{      
    internal class IconProvider
    {
        #region Constructor
        
        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private IconProvider() { }

        #endregion


        #region Properties

        public static IconProvider Instance
        {
            get
            {
                // Created on the first read and reused after that.
                if (myInstance == null)
                {
                    myInstance = new IconProvider();
                }
                return myInstance;
            }
        }

        /// <summary>
        /// Like the other PNG-backed properties, this returns a new Image with its own bitmap on
        /// every read.
        /// </summary>
        public Image ArchiveIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/ManagerStudio/ArchiveIcon.png"));
            }
        }

        public Image QueryDataCreatorManagerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/ManagerStudio/QueryDataCreatorIcon.png"));
            }
        }

        public Image StatisticsManagerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/ManagerStudio/StatisticsIcon.png"));
            }
        }

        public Image GarralioManIcon
        {
            get
            {
                // Builds XAML markup through GarralioManXamlEngine with the argument "Orange" and
                // parses it; the cast fails unless the parsed root is an Image.
                return (Image)XamlReader.Parse(new GarralioManXamlEngine().GetBodyImage("Orange").ToString());
            }
        }

        public Image PositionsIcon
        {
            get
            {
                // Unlike the pack URIs, this relative path is resolved against the process's
                // current directory, and the file's root element must be an Image for the cast to
                // succeed.
                return (Image)XamlReader.Parse(XElement.Load("Data/Images/ManagerStudio/PositionsIcon.xaml").ToString());
            }
        }

        public Image FactoryIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/FactoryIcon.png"));
            }
        }

        public Image InformationManagerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/InformationManagerIcon.png"));
            }
        }

        public Image XmlDocumentsEncoderIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/XmlDocumentsEncoderIcon.png"));
            }
        }

        public Image ArtefactUidManagerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ArtefactUidManagerIcon.png"));
            }
        }

        public Image InformationRefresherIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/InformationRefresherIcon.png"));
            }
        }

        public Image LinkCheckerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/LinkCheckerIcon.png"));
            }
        }

        public Image ImageCheckerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ImageCheckerIcon.png"));
            }
        }

        /// <summary>
        /// This property and the next three load the LinkCheckerStatus images, one for each suffix
        /// in the file name.
        /// </summary>
        public Image LinkCheckerCheckOpen
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/LinkCheckerStatus-CheckOpen.png"));
            }
        }

        public Image LinkCheckerCheckFail
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/LinkCheckerStatus-CheckFail.png"));
            }
        }

        public Image LinkCheckerCheckOkay
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/LinkCheckerStatus-CheckOkay.png"));
            }
        }

        public Image LinkCheckerCheckNone
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/LinkCheckerStatus-CheckNone.png"));
            }
        }

        public Image ProductStudyServiceCreatorIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductStudyServiceCreatorIcon.png"));
            }
        }

        public Image ProductRawDataCreatorIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductRawDataCreatorIcon.png"));
            }
        }

        public Image ProductTrainingBooksCreatorIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductTrainingBooksCreatorIcon.png"));
            }
        }

        public Image ProductDocumentsCreatorIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductDocumentsCreatorIcon.png"));
            }
        }

        public Image ProductApplicationsCreatorIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductApplicationsCreatorIcon.png"));
            }
        }

        public Image ProductManagerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductManagerIcon.png"));
            }
        }

        public Image ProductReleaseIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductReleaseIcon.png"));
            }
        }

        public Image SpellcheckerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/SpellcheckerIcon.png"));
            }
        }

        public Image TextBookCreatorIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/TextBookCreatorIcon.png"));
            }
        }

        public Image XhtlmXamlDocumentViewerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/XhtmlXamlDocumentViewerIcon.png"));
            }
        }

        public Image XhtlmDocumentFormatterIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/XhtmlDocumentFormatterIcon.png"));
            }
        }

        public Image XhtlmDocumentsFormatterIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/XhtmlDocumentsFormatterIcon.png"));
            }
        }

        public Image MedicalAssistanceSplitterIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/MedicalAssistanceSplitterIcon.png"));
            }
        }

        public Image MedicalCaseHarmonizerIcon
        {
            get
            {
                return GetIcon(new Uri(@"pack://siteoforigin:,,,/Data/Images/FactoryStudio/MedicalCaseHarmonizerIcon.png"));
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// UriSource is set between BeginInit and EndInit, as BitmapImage requires; EndInit
        /// completes the setup with that source before the bitmap is assigned to the new Image.
        /// </summary>
        Image GetIcon(Uri theIconUri)
        {
            Image image = new Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = theIconUri;
            bitmap.EndInit();
            image.Source = bitmap;
            return image;
        }

        #endregion


        #region Fields

        /// <summary>
        /// Backing field for Instance; it stays null until the first read.
        /// </summary>
        private static IconProvider myInstance;

        #endregion
    }
}
