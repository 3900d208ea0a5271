/*
 * Builds A4 FlowDocuments and sends them either to the default printer or to an XPS file, wrapping
 * any failure in GarbeLor.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Xps;
using System.Printing;

namespace TorneNex.SymeLix
{
	public class	FlowDocumentServer
	{
		public	static	FlowDocument
									GetDinA4Template			()
		{
			FlowDocument		aDinA4Document			= new FlowDocument ();

			aDinA4Document			.TextAlignment				= TextAlignment.Center;
			// Sizes are in device-independent units of 1/96 inch: 297 mm / 25.4 × 96 = 1122.52 and
			// 210 mm gives 793.70. The margins follow the same way: 20 mm = 75.59 and 15 mm =
			// 56.69.
			aDinA4Document			.PageHeight					= 1122.51968503937000;											// Long  Edge in 				96 DPI 	21,0 x 29,7
			aDinA4Document			.PageWidth					=  793.70078740157480;											// Short Edge in 				96 DPI

			aDinA4Document			.PagePadding				= new Thickness(
																				   75.59055118110236,									// Margin Left					20 mm
																				   56.69291338582677,									// Margin Top					15 mm
																				   56.69291338582677,									// Margin Right					15 mm
																				   56.69291338582677									// Margin Bottom				15 mm
																			   );
			// A column as wide as the page keeps the text in a single column.
			aDinA4Document			.ColumnWidth				=  793.70078740157480;											// Width Column all in				96 DPI

			return aDinA4Document;
		}


		public	static	void		Print						(FlowDocument theFlowDocument)
		{
			try
			{
				LocalPrintServer	aLocalPrintServer			= new LocalPrintServer();
				PrintQueue			aDefaultPrintQueue			= aLocalPrintServer.DefaultPrintQueue;
				PrintTicket			aDefaultPrintTicket			= new PrintTicket();
				XpsDocumentWriter	aXpsDocumentWriter			= PrintQueue.CreateXpsDocumentWriter(aDefaultPrintQueue);
				// WriteAsync returns before the job has been written, so this catch only sees
				// failures that happen while the job is being set up.
				aXpsDocumentWriter.WriteAsync(((IDocumentPaginatorSource)theFlowDocument).DocumentPaginator,
																										 aDefaultPrintTicket);
			}

			catch (Exception exc)
			{
				throw new GarbeLor("Print Flow Document by Default Printer failed.", exc);
			}
		}

		public	static	void		SaveAsXpsFile				(FlowDocument theFlowDocument, string theXpsFilePath)
		{
			try
			{
				using	(Package	aPackage = Package.Open(theXpsFilePath, FileMode.Create, FileAccess.ReadWrite))
				{	using	(XpsDocument	aXpsDocument = new XpsDocument (aPackage))
					{
						XpsSerializationManager	aXpsSerializationManager		= new XpsSerializationManager (new XpsPackagingPolicy(aXpsDocument), false);
						aXpsSerializationManager		.SaveAsXaml (((IDocumentPaginatorSource)theFlowDocument).DocumentPaginator);
					}
				}
			}

			catch (Exception exc)
			{
				throw new GarbeLor("Save Flow Document as XPS File failed.", exc);
			}
		}
	}
}
