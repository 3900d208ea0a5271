/*
 * A window that shows a paginated document in its DocumentViewer, plus a static helper that turns
 * a FlowDocument into fixed pages for it. Document passes straight through to the viewer, so the
 * result of ConvertFlowDocumentToFixedDocument can be assigned to it directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.IO.Packaging;
using System.IO;

namespace TorneNex.SymeLix
{
    #region XPS Viewer Window Class

    public partial class XpsViewer : System.Windows.Window
    {
        #region Constructors

        public XpsViewer()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        public IDocumentPaginatorSource Document
        {
            get
            {
                return ( this.myDocumentViewer.Document );
            }
            set
            {
                this.myDocumentViewer.Document = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Paginates the flow document into an in-memory XPS package and returns its fixed document
        /// sequence for the DocumentViewer. Any failure is rethrown as GarbeLor with
        /// the cause inside.
        /// </summary>
        public static IDocumentPaginatorSource ConvertFlowDocumentToFixedDocument( FlowDocument theFlowDocument )
        {
            try
            {
                MemoryStream aMemoryStream = new MemoryStream();
                Package aPackage = Package.Open( aMemoryStream, FileMode.Create, FileAccess.ReadWrite );

                // A new GUID gives each conversion its own pack URI, so repeated calls never
                // register the same key in the process-wide PackageStore.
                string aPackageUri = string.Format( "pack://{0}.xps", Guid.NewGuid().ToString() );
                // Registering the package lets pack URIs inside the XPS document resolve to this
                // in-memory package.
                PackageStore.AddPackage( new Uri( aPackageUri ), aPackage );

                XpsDocument anXpsDocument = new XpsDocument( aPackage, CompressionOption.SuperFast, aPackageUri );
                XpsSerializationManager anXpsSerializationManager = new XpsSerializationManager( new XpsPackagingPolicy( anXpsDocument ), false );
                // The FlowDocument's paginator lays the document out into pages, and these are
                // written into the package as fixed-page XAML.
                anXpsSerializationManager.SaveAsXaml( ( ( IDocumentPaginatorSource )theFlowDocument ).DocumentPaginator );

                // The sequence is read back from the package, which stays in the memory stream
                // opened above.
                return anXpsDocument.GetFixedDocumentSequence();
            }
            catch ( Exception theException )
            {
                throw new GarbeLor( "Convert Flow Document to Fixed Document failed.", theException );
            }
        }

        #endregion
    }

    #endregion
}
