/*
 * Builds one XML tree, rooted at an ImagesData element, that records every image the program
 * refers to and every place it is referred to. CreateDocumentsImagesData first scans XHTML pages,
 * the Glossary and Notes supplements, the medical-case file, the XSLT files and a fixed table of
 * code locations. It then walks the image directories on disk. Each scanner turns a reference into
 * a file path, looks up the ImageData entry whose stored path equals it, and creates that entry if
 * it is absent. It then appends a record for its own source under the entry's Documents child. All
 * steps write into the one DocumentsImagesData property, so they share its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using System.Text.RegularExpressions;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// The result lives in instance state, so a second call to CreateDocumentsImagesData on the same
  /// object appends to the tree it already built rather than starting from an empty one.
  /// </summary>
  public class DocumentsImagesDataProvider
	{
		/// <summary>
		/// Creates the data document for all documents' images. It creates for each image path contained in any document a xml data element with the complete path and 
		/// the name of the file in the image path. If an image occurs multiple times in different documents, within the xml data element all these documents (together
		/// with their unique titles and their complete paths) will be added to this xml data element. Some documents containing image paths, are the software's xhtml files contained 
		/// in the "TorneNex.SymeLix/TorneNex.SymeLix.Presentations/Data/Documents/Xhtml/" directory, the supplements 'Glossary' 
		/// and 'Notes' and the medical studies. In the first step, all xhtml files are read and all image elements are extracted (statement <img src=""..."" ... />), the titles of
		/// the xhtml files are read and then the path of the file and the detected image as described before are added to the xml data contained at first. In the second step,  
		/// the supplements (Glossary, Notes) are read (read the document titles as well) and corresponding image elements are extracted. The documents are added to the xml 
		/// data element. In analogy, the medical studies are adressed in the third step. In the fourth step, the directories with the text labeled images are adressed (e. g. 
		/// "TorneNex.SymeLix/TorneNex.SymeLix.Presentations/Data/Images"). All it's image paths are read and added to the xml data element, because it has to be ensured than
		/// all images of the software - are they used or not - are registrated within the xml data element. At least in the end, this data xml element can be used to create 
		/// the "<Data>/Documents/Images.html" sites containing overviews over each image of the program firstly and on the other hand displaying detailed informations in analogy
		/// of the datas xml element for each image in single files ('{Root}/Data/Documents/Images/DISPLAYTITLE.html' where, DISPLAYTITLE is the name of the image file).
		/// </summary>
		/// <returns>The datas xml element created.</returns>
		public XElement CreateDocumentsImagesData()
		{
			// Inner steps already throw GarbeLor with the failing page, entry or tag in the
			// message. This outer wrap adds one more level, so the inner exception chain reads
			// from the general message down to the specific item.
			try
			{
				// References are collected first. The directory walk then adds only images that
				// still have no entry, and those entries end up with no Documents child.
				AddImagesFromDocuments();
				AddImagesFromFileSystem();
				// Returns the instance held in the property itself, not a copy.
				return this.DocumentsImagesData;
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Get documents images data failed.", ex);
			}
		}

		/// <summary>
		/// Root of the result. Each child is an ImageData element whose File/Path text is the key
		/// for every lookup. That element gains a Documents child only once a reference to it is
		/// recorded.
		/// </summary>
		private XElement DocumentsImagesData { get; set; } = new XElement("ImagesData");
#region Document
		private void AddImagesFromDocuments()
		{
			// All five sources write into the same tree. An image referenced from several sources
			// keeps one ImageData entry, and its records appear in this call order: Document,
			// Supplement, MedicalCase, XsltCode, SourceCode.
			AddImagesFromXhtmlDocuments();
			AddImagesFromSupplementDocuments();
			AddImagesFromMedicalCasesDocuments();
			AddImagesFromXsltCode();
			AddImagesFromSourceCode();
		}
#region XhtmlDocument
		private void AddImagesFromXhtmlDocuments()
		{
			IList<string> aDocumentFilePaths = GetXhtmlDocumentFilePaths();
			AddXhtmlDocumentsToDocumentsImagesData(aDocumentFilePaths);
		}
		private IList<string> GetXhtmlDocumentFilePaths()
		{
			// Searches the whole application root recursively.
			IList<string> aDocumentFilePaths = Directory
				.GetFiles(PathProvider.Instance.ApplicationRootDirectoryPath, "*.xhtml", SearchOption.AllDirectories)
				.ToList();
			// Single needs exactly one path ending in CoverPage-EpubBook.xhtml. If there is none,
			// or more than one, this throws and no XHTML page is processed.
			aDocumentFilePaths.Remove(aDocumentFilePaths.Where(aItem => aItem.EndsWith("CoverPage-EpubBook.xhtml")).Single());
			return aDocumentFilePaths;
		}
		private void AddXhtmlDocumentsToDocumentsImagesData(IList<string> theDocumentFilePaths)
		{
			foreach (string aDocumentFilePath in theDocumentFilePaths)
			{
				AddXhtmlDocumentToDocumentsImagesData(aDocumentFilePath);
			}
		}
		/// <summary>
		/// Loads one page, reads its title and records each img element found at any depth. Both
		/// lookups use the XHTML namespace, so elements outside that namespace are not seen. A page
		/// with zero or several title elements throws, and the error names the page path.
		/// </summary>
		private void AddXhtmlDocumentToDocumentsImagesData(string theDocumentFilePath)
		{
			try
			{
				XElement aDocument = XElement.Load(theDocumentFilePath);
				string aDocumentTitle = aDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "title").Single().Value;
				foreach (XElement aImageTag in aDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "img"))
				{
					// A src of exactly "xx" is skipped. An img with no src attribute fails here on
					// the null attribute and is reported with the page path.
					if (aImageTag.Attribute("src").Value != "xx")
						AddXhtmlDocumentImageToDocumentsImagesData(theDocumentFilePath, aDocumentTitle, aImageTag);
				}
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add XHTML document '" + theDocumentFilePath + "' to documents images data failed.", ex);
			}
		}
		private void AddXhtmlDocumentImageToDocumentsImagesData(string theDocumentFilePath, string theDocumentTitle, XElement theDocumentImageTag)
		{
			try
			{
				// The src value drives path resolution. Any form that
				// GetXhtmlDocumentImageFilePath does not accept throws, and the error is wrapped
				// with the serialized img tag.
				string aImageFilePath = GetXhtmlDocumentImageFilePath(theDocumentFilePath, theDocumentImageTag.Attribute("src").Value);
				AddXhtmlDocumentImageSpecification(aImageFilePath, theDocumentFilePath, theDocumentTitle, theDocumentImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add XHTML document image '" + theDocumentImageTag.ToString(SaveOptions.DisableFormatting) + "' to documents images data failed.", ex);
			}
		}
		private string GetXhtmlDocumentImageFilePath(string theDocumentFilePath, string theImageSrcTagValue)
		{
			// For the relative forms, "\..\" is appended to the page path first so that it removes
			// the page file name. For example, page C:\App\Data\Doc\A.xhtml with src
			// ..\Images\x.png becomes C:\App\Data\Doc\A.xhtml\..\..\Images\x.png, and FullName
			// resolves it to C:\App\Data\Images\x.png. The pack prefix is cut off and the rest
			// appended to the root, so /Data/Images/x.png becomes root\Data\Images\x.png after
			// FullName. A bare name x.png is joined to the page's directory as
			// C:\App\Data\Doc\x.png.
			if (theImageSrcTagValue.StartsWith(@"..\"))
				return new FileInfo(theDocumentFilePath + @"\..\" + theImageSrcTagValue).FullName;
			else
				if (theImageSrcTagValue.StartsWith("pack://siteoforigin:,,,"))
				return new FileInfo(PathProvider.Instance.ApplicationRootDirectoryPath + theImageSrcTagValue.Replace("pack://siteoforigin:,,,", "")).FullName;
			else
			if (Path.GetFileName(theImageSrcTagValue) == theImageSrcTagValue)
				return new FileInfo(theDocumentFilePath).Directory.FullName + @"\" + theImageSrcTagValue;
			else
				if (theImageSrcTagValue.StartsWith("../"))
				return new FileInfo(theDocumentFilePath + @"\..\" + theImageSrcTagValue).FullName;
			else
				throw new GarbeLor("Get image file path from specificaion <img src='" + theImageSrcTagValue + "' ... /> failed.");
		}
		/// <summary>
		/// Lookup-or-create is shared by every source and keeps one ImageData per distinct path
		/// string. This matters because the lookup uses SingleOrDefault and would throw if two
		/// entries had the same path.
		/// </summary>
		private void AddXhtmlDocumentImageSpecification(string theImageFilePath, string theDocumentFilePath, string theDocumentTitle, XElement theDocumentImageTag)
		{
			try
			{
				XElement aImageData = GetImageDataFromImageFilePath(theImageFilePath);
				if (aImageData == null)
					aImageData = CreateNewImageDataFromImageFilePath(theImageFilePath);
				AddXhtmlDocumentSpecification(aImageData, theDocumentFilePath, theDocumentTitle, theDocumentImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add image specification " + theDocumentImageTag.ToString(SaveOptions.DisableFormatting) + " of XHTML document failed.", ex);
			}
		}
		/// <summary>
		/// Creates the Documents container on first use, so each entry has at most one. Each
		/// reference then adds a Document record with the page title, the page path and the img
		/// element. Because that element still belongs to the loaded page, LINQ to XML adds a copy
		/// of it.
		/// </summary>
		private void AddXhtmlDocumentSpecification(XElement theImageData, string theDocumentFilePath, string theDocumentTitle, XElement theDocumentImageTag)
		{
			if(theImageData.Element("Documents") == null)
				theImageData.Add(new XElement("Documents"));
			theImageData.Element("Documents").Add(new XElement("Document",
				new XElement("Title", theDocumentTitle),
				new XElement("FilePath", theDocumentFilePath),
				new XElement("ImageTag", theDocumentImageTag)));
		}
#endregion XhtmlDocument
#region SupplementDocument
		private void AddImagesFromSupplementDocuments()
		{
			AddImagesFromSupplementDocument("Glossary");
			AddImagesFromSupplementDocument("Notes");
		}
		/// <summary>
		/// Each supplement file is read and handled independently. Glossary is processed before
		/// Notes, and that order decides the order of their records.
		/// </summary>
		private void AddImagesFromSupplementDocument(string theSupplementType)
		{
			IList<XElement> aDocuments = GetSupplementDocuments(theSupplementType);
			AddSupplementDocumentsToDocumentsImagesData(aDocuments);
		}
		private IList<XElement> GetSupplementDocuments(string theSupplementType)
		{
			// Reads Data\Supplements\{type}.xml below the application root. Only direct children
			// with the class name returned by GetSupplementDocumentClass are taken, so entries
			// nested deeper are not read.
			XElement aSupplementXml = XElement.Load(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Supplements\" + theSupplementType + ".xml");
			return aSupplementXml.Elements(GetSupplementDocumentClass(theSupplementType)).ToList();
		}
		private void AddSupplementDocumentsToDocumentsImagesData(IList<XElement> theSupplementDocuments)
		{
			foreach (XElement aSupplementDocuments in theSupplementDocuments)
			{
				AddSupplementDocumentToDocumentsImagesData(aSupplementDocuments);
			}
		}
		/// <summary>
		/// Each entry needs a Title attribute. Each of its direct Image children is one reference.
		/// </summary>
		private void AddSupplementDocumentToDocumentsImagesData(XElement theSupplementDocument)
		{
			try
			{
				// The recorded type is the local name of the entry's parent element, which is the
				// root element of the loaded file, not the string passed to
				// AddImagesFromSupplementDocument.
				string aSupplementType = theSupplementDocument.Parent.Name.LocalName;
				string aDocumentTitle = theSupplementDocument.Attribute("Title").Value;
				foreach (XElement aImageTag in theSupplementDocument.Elements("Image"))
				{
					AddSupplementDocumentImageToDocumentsImagesData(aSupplementType, aDocumentTitle, aImageTag);
				}
			}
			catch (System.Exception ex)
			{
				string aDocumentText = theSupplementDocument.ToString(SaveOptions.DisableFormatting);
				// The message quotes at most the first 50 characters of the serialized entry.
				// Math.Min keeps Substring from throwing on entries shorter than that.
				throw new GarbeLor("Add supplement document '" + aDocumentText.Substring(0, Math.Min(50, aDocumentText.Length)) + "' to documents images data failed.", ex);
			}
		}
		private void AddSupplementDocumentImageToDocumentsImagesData(string theDocumentType, string theDocumentTitle, XElement theDocumentImageTag)
		{
			try
			{
				// Supplement images are addressed by a Path attribute. A missing attribute throws,
				// and the error quotes the Image tag.
				string aImageFilePath = GetSupplementDocumentImageFilePath(theDocumentImageTag.Attribute("Path").Value);
				AddSupplementDocumentImageSpecification(aImageFilePath, theDocumentType, theDocumentTitle, theDocumentImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add supplement document image '" + theDocumentImageTag.ToString(SaveOptions.DisableFormatting) + "' to documents images data failed.", ex);
			}
		}
		private string GetSupplementDocumentImageFilePath(string theImagePathTagValue)
		{
			// A plain concatenation under the images root, not passed through FileInfo. The lookup
			// therefore finds an existing entry only if the Path text is already written the way
			// FullName would write it.
			return PathProvider.Instance.ImagesRootDirectoryPath + @"\" + theImagePathTagValue;
		}
		private void AddSupplementDocumentImageSpecification(string theImageFilePath, string theDocumentType, string theDocumentTitle, XElement theDocumentImageTag)
		{
			try
			{
				XElement aImageData = GetImageDataFromImageFilePath(theImageFilePath);
				if (aImageData == null)
					aImageData = CreateNewImageDataFromImageFilePath(theImageFilePath);
				AddSupplementDocumentSpecification(aImageData, theDocumentType, theDocumentTitle, theDocumentImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add image specification " + theDocumentImageTag.ToString(SaveOptions.DisableFormatting) + " of supplement document failed.", ex);
			}
		}
		/// <summary>
		/// Supplement records carry a title and the supplement type instead of a file path. The
		/// Image tag is copied in as a child element.
		/// </summary>
		private void AddSupplementDocumentSpecification(XElement theImageData, string theDocumentType, string theDocumentTitle, XElement theDocumentImageTag)
		{
			if (theImageData.Element("Documents") == null)
				theImageData.Add(new XElement("Documents"));
			theImageData.Element("Documents").Add(new XElement("Supplement",
				new XElement("Title", theDocumentTitle),
				new XElement("Type", theDocumentType),
				new XElement("ImageTag", theDocumentImageTag)));
		}
		/// <summary>
		/// Maps the supplement type to the element name of its entries: Entry for Glossary, Note
		/// for Notes. Any other value throws, but the only callers pass these two.
		/// </summary>
		private string GetSupplementDocumentClass(string theSupplementType)
		{
			if (theSupplementType == "Glossary")
				return "Entry";
			else
				if (theSupplementType == "Notes")
				return "Note";
			else
				throw new GarbeLor("Supplement type '" + theSupplementType + "' unknown (expected: {'Glossary', 'Notes'}).");
		}
#endregion SupplementDocument
#region MedicalCasesDocument
		private void AddImagesFromMedicalCasesDocuments()
		{
			AddImagesFromMedicalCasesDocument();
		}
		private void AddImagesFromMedicalCasesDocument()
		{
			IList<XElement> aLocationsDocuments = GetMedicalCasesLocationsDocuments();
			AddMedicalCasesLocationsDocumentsToDocumentsImagesData(aLocationsDocuments);
		}
		private IList<XElement> GetMedicalCasesLocationsDocuments()
		{
			// Loads Data\MedicalCases\Fallbeispiele.xml from the application root and collects
			// every Notfallort element at any depth.
			XElement aStudysXml = XElement.Load(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\MedicalCases\Fallbeispiele.xml");
			return aStudysXml.Descendants("Notfallort").ToList();
		}
		private void AddMedicalCasesLocationsDocumentsToDocumentsImagesData(IList<XElement> theMedicalCasesLocationsDocuments)
		{
			foreach (XElement theMedicalCasesDocuments in theMedicalCasesLocationsDocuments)
			{
				AddMedicalCasesLocationsDocumentToDocumentsImagesData(theMedicalCasesDocuments);
			}
		}
		private void AddMedicalCasesLocationsDocumentToDocumentsImagesData(XElement theMedicalCasesLocationsDocument)
		{
			try
			{
				// Each Notfallort must sit two levels below an element with a Titel attribute. It
				// also needs a Name attribute and a SituationVorOrt child. If any of these is
				// missing, a null reference is thrown and wrapped with the first 50 characters of
				// the element.
				string aDocumentStudyTitle = theMedicalCasesLocationsDocument.Parent.Parent.Attribute("Titel").Value;
				string aDocumentLocationName = theMedicalCasesLocationsDocument.Attribute("Name").Value;
				// Only Aussage children that carry a BildDateiName attribute count as image
				// references. Other statements are ignored.
				foreach (XElement aImageTag in theMedicalCasesLocationsDocument.Element("SituationVorOrt").Elements("Aussage").Where(aAussage => aAussage.Attribute("BildDateiName") != null))
				{
					AddMedicalCasesLocationsDocumentImageToDocumentsImagesData(aDocumentStudyTitle, aDocumentLocationName, aImageTag);
				}
			}
			catch (System.Exception ex)
			{
				string aDocumentText = theMedicalCasesLocationsDocument.ToString(SaveOptions.DisableFormatting);
				throw new GarbeLor("Add medical cases document '" + aDocumentText.Substring(0, Math.Min(50, aDocumentText.Length)) + "' to documents images data failed.", ex);
			}
		}
		private void AddMedicalCasesLocationsDocumentImageToDocumentsImagesData(string theDocumentStudyTitle, string theDocumentLocationName, XElement theDocumentImageTag)
		{
			try
			{
				string aImageFilePath = GetMedicalCasesLocationsDocumentImageFilePath(theDocumentImageTag.Attribute("BildDateiName").Value);
				AddMedicalCasesLocationsImageSpecification(aImageFilePath, theDocumentStudyTitle, theDocumentLocationName, theDocumentImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add medical cases document image '" + theDocumentImageTag.ToString(SaveOptions.DisableFormatting) + "' to documents images data failed.", ex);
			}
		}
		private string GetMedicalCasesLocationsDocumentImageFilePath(string theImagePathTagValue)
		{
			// Resolves into the same Data\Studys\Images directory that the disk walk scans later.
			// Those files are therefore skipped there when the path strings match.
			return PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Studys\Images\" + theImagePathTagValue;
		}
		private void AddMedicalCasesLocationsImageSpecification(string theImageFilePath, string theDocumentStudyTitle, string theDocumentLocationName, XElement theDocumentImageTag)
		{
			try
			{
				XElement aImageData = GetImageDataFromImageFilePath(theImageFilePath);
				if (aImageData == null)
					aImageData = CreateNewImageDataFromImageFilePath(theImageFilePath);
				AddMedicalCasesLocationsDocumentSpecification(aImageData, theDocumentStudyTitle, theDocumentLocationName, theDocumentImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add image specification " + theDocumentImageTag.ToString(SaveOptions.DisableFormatting) + " of medical cases locations document failed.", ex);
			}
		}
		/// <summary>
		/// Medical-case records identify the reference by study title and location name, because
		/// the source is one shared file rather than one file per document.
		/// </summary>
		private void AddMedicalCasesLocationsDocumentSpecification(XElement theImageData, string theDocumentStudyTitle, string theDocumentLocationName, XElement theDocumentImageTag)
		{
			if (theImageData.Element("Documents") == null)
				theImageData.Add(new XElement("Documents"));
			theImageData.Element("Documents").Add(new XElement("MedicalCase",
				new XElement("StudyTitle", theDocumentStudyTitle),
				new XElement("LocationName", theDocumentLocationName),
				new XElement("ImageTag", theDocumentImageTag)));
		}
#endregion MedicalCasesDocument
#endregion Documents
		#region XsltCode
		private void AddImagesFromXsltCode()
		{
			IList<string> aXsltCodeFilePaths = GetXsltCodeFilePaths();
			AddXsltCodesToDocumentsImagesData(aXsltCodeFilePaths);
		}
		private IList<string> GetXsltCodeFilePaths()
		{
			// Only .xslt files directly in Data\Xslt are read. Subdirectories are not searched.
			return Directory
				.GetFiles(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Xslt", "*.xslt", SearchOption.TopDirectoryOnly)
				.ToList();
		}
		private void AddXsltCodesToDocumentsImagesData(IList<string> theXsltCodeFilePaths)
		{
			foreach (string aXsltCodeFilePath in theXsltCodeFilePaths)
			{
				AddXsltCodeToDocumentsImagesData(aXsltCodeFilePath);
			}
		}

		private void AddXsltCodeToDocumentsImagesData(string theXsltCodeFilePath)
		{
			try
			{
				// Image elements are matched in the WPF XAML presentation namespace. Image
				// elements in another namespace, or in none, are not collected.
				XNamespace aMicrosoftXamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
				XElement aXslRootXml = XElement.Load(theXsltCodeFilePath);
				foreach (XElement aImageTag in aXslRootXml.Descendants(aMicrosoftXamlNamespace + "Image"))
				{
					AddXsltCodeImageToDocumentsImagesData(theXsltCodeFilePath, aImageTag);
				}
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add XSLT Code '" + theXsltCodeFilePath + "' to documents images data failed.", ex);
			}
		}

		private void AddXsltCodeImageToDocumentsImagesData(string theXsltCodeFilePath, XElement theXsltCodeImageTag)
		{
			try
			{
				string aImageFilePath = GetXsltCodeImageFilePath(theXsltCodeImageTag);
				if(aImageFilePath == null) return; // icons etc. referenced comming from the themes
				string aXsltCodeFunctionCall = GetXsltCodeFunctionCall(theXsltCodeImageTag);
				AddXsltCodeImageSpecification(aImageFilePath, theXsltCodeFilePath, aXsltCodeFunctionCall, theXsltCodeImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add XSLT Code image '" + theXsltCodeImageTag.ToString(SaveOptions.DisableFormatting) + "' to documents images data failed.", ex);
			}
		}
		private string GetXsltCodeFunctionCall(XElement aXsltCodeImageTag)
		{
			// Ancestors runs from the parent outward, so FirstOrDefault yields the nearest
			// enclosing element whose expanded name ends with "template". The expanded name is the
			// namespace in braces plus the local name. If no such element exists, the placeholder
			// text is stored instead.
			XElement aXslTemplate = aXsltCodeImageTag.Ancestors().Where(aItem => aItem.Name.ToString().EndsWith("template")).FirstOrDefault();
			return (aXslTemplate != null) ? ReformateFunctionCall(aXslTemplate) : "no-xslt-function-found";
		}
		private string ReformateFunctionCall(XElement aTag)
		{
			// Works on a copy so the loaded XSLT tree is untouched. Removing all child nodes
			// leaves only the start tag and its attributes, so a template with match="Topic"
			// serializes as a self-closing tag carrying that attribute.
			XElement aFunction = new XElement(aTag);
			aFunction.RemoveNodes();
			return aFunction.ToString(SaveOptions.DisableFormatting);
		}
		private string GetXsltCodeImageFilePath(XElement aXsltCodeImageTag)
		{
			// Matches against the whole serialized tag, so the reference can sit in any attribute.
			var aImagePath = aXsltCodeImageTag.ToString(SaveOptions.DisableFormatting);
			var aPatternApplicationRootDirectoryPath = @"^.*pack://siteoforigin:,,,(?<FilePath>[A-Za-z0-9/-]{1,}[.]png).*$"; // theme directories are to ignore
			var aMatch = Regex.Match(aImagePath, aPatternApplicationRootDirectoryPath);
			if (aMatch.Success)
				return new FileInfo(PathProvider.Instance.ApplicationRootDirectoryPath + aMatch.Groups["FilePath"].Value).FullName;
			else
				return null;
		}
		private void AddXsltCodeImageSpecification(string theImageFilePath, string theXsltCodeFilePath, string theXsltCodeFunctionCall, XElement theXsltCodeImageTag)
		{
			try
			{
				XElement aImageData = GetImageDataFromImageFilePath(theImageFilePath);
				if (aImageData == null)
					aImageData = CreateNewImageDataFromImageFilePath(theImageFilePath);
				AddXsltCodeSpecification(aImageData, theXsltCodeFilePath, theXsltCodeFunctionCall, theXsltCodeImageTag);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add image specification " + theXsltCodeImageTag.ToString(SaveOptions.DisableFormatting) + " of XSLT code failed.", ex);
			}
		}
		/// <summary>
		/// Unlike the other record kinds, the tag is stored as serialized text, not as a child
		/// element. It therefore appears escaped inside the output.
		/// </summary>
		private void AddXsltCodeSpecification(XElement theImageData, string theXsltCodeFilePath, string theXsltCodeFunctionCall, XElement theXsltCodeImageTag)
		{
			if (theImageData.Element("Documents") == null)
				theImageData.Add(new XElement("Documents"));
			theImageData.Element("Documents").Add(new XElement("XsltCode",
				new XElement("Function", theXsltCodeFunctionCall),
				new XElement("FilePath", theXsltCodeFilePath),
				new XElement("ImageTag", theXsltCodeImageTag.ToString(SaveOptions.DisableFormatting))));
		}
		#endregion XsltCode
		#region SourceCode
		private void AddImagesFromSourceCode()
		{
			Dictionary<string, XElement> aSouceCodeImageLocations = GetSouceCodeImageLocations();
			AddSouceCodeImageLocationsToDocumentsImagesData(aSouceCodeImageLocations);
		}
		/// <summary>
		/// A fixed table of images that code loads directly rather than any scanned document. Each
		/// key is an image path and each value a ready SourceCode record naming the function, the
		/// file and the statement. Dictionary.Add throws on a repeated key, so each path may appear
		/// only once. Every key lies in one of the directories that the disk walk scans.
		/// </summary>
		private Dictionary<string, XElement> GetSouceCodeImageLocations()
		{
			Dictionary<string, XElement> aSouceCodeImageLocations = new Dictionary<string, XElement>();
			aSouceCodeImageLocations.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Procedures\Images\PhotoMissing.png", new XElement("SourceCode",
				new XElement("Function", @"GetIllustrationMetaData()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\Product\IllustrationsTitlesDataFileCreator.cs"),
				new XElement("ImageStatement", @"if (aImageFilePath.EndsWith(""PhotoMissing.png""))")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Documents\Images\Html4WebsiteChapterIcon-Geisterkapitel.png", new XElement("SourceCode",
				new XElement("Function", @"WriteListOfChapters()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\Factory\Html4WebsiteIndex.cs"),
				new XElement("ImageStatement", @"this.Writer.WriteLine(...img src='png/Html4WebsiteChapterIcon-{{aChapterItem.Attribute(""DisplayTitle"").Value}}.png' alt='' title=''...")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-AllStepImages-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""AllStepImages"") return ""IllustrationStatus-AllStepImages-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-LessStepImages-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""LessStepImages"") return ""IllustrationStatus-LessStepImages-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-NoStepImages-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""NoStepImages"") return ""IllustrationStatus-NoStepImages-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-NotAllStepImages-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""NotAllStepImages"") return ""IllustrationStatus-NotAllStepImages-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-NotApplicable-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""NotApplicable"") return ""IllustrationStatus-NotApplicable-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-NotDefinable-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""NotDefinable"") return ""IllustrationStatus-NotDefinable-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-NotReady-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""NotReady"") return ""IllustrationStatus-NotReady-16x11.png"";")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\IllustrationStatus-Omitted-16x11.png", new XElement("SourceCode",
				new XElement("Function", @"GetTopicIllustrationStatusImageFileName()"),
				new XElement("FilePath", PathProvider.Instance.SourceCodeRootDirectoryPath + @"\ValleVan\DocumentsTreeProvider.cs"),
				new XElement("ImageStatement", @"if (theTopic.Attribute(""IllustrationStatus"").Value == ""Omitted"") return ""IllustrationStatus-Omitted-16x11.png"";")));
			// The file path of this record and the next is built from
			// ApplicationRootParentDirectoryPath instead of SourceCodeRootDirectoryPath.
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\LogoLannezoLang.png", new XElement("SourceCode",
				new XElement("Function", @"CopyLannezoLogoLang()"),
				new XElement("FilePath", PathProvider.Instance.ApplicationRootParentDirectoryPath + @"\FactoryStudio\Factory\Html5WebsiteImageCreator.cs"),
				new XElement("ImageStatement", @"FileInfo aSourceFileInfo = new FileInfo($@""{theImagesSourceDirectoryPath}\LogoLannezoLang.png"");")));
			aSouceCodeImageLocations.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images\LogoHtml5.png", new XElement("SourceCode",
				new XElement("Function", @"CopyLogoHtml5()"),
				new XElement("FilePath", PathProvider.Instance.ApplicationRootParentDirectoryPath + @"\FactoryStudio\Factory\Html5WebsiteImageCreator.cs"),
				new XElement("ImageStatement", @"FileInfo aSourceFileInfo = new FileInfo($@""{ theImagesSourceDirectoryPath }\LogoHtml5.png"");")));
			return aSouceCodeImageLocations;
		}
		private void AddSouceCodeImageLocationsToDocumentsImagesData(Dictionary<string, XElement> theSouceCodeImageLocations)
		{
			foreach (string aImageFilePath in theSouceCodeImageLocations.Keys)
			{
				// Each key is read back through the indexer to pass its prepared record along.
				AddSouceCodeImageLocationsToDocumentsImagesData(aImageFilePath, theSouceCodeImageLocations[aImageFilePath]);
			}
		}
		private void AddSouceCodeImageLocationsToDocumentsImagesData(string theImageFilePath, XElement theSouceCodeImageLocation)
		{
			try
			{
				XElement aImageData = GetImageDataFromImageFilePath(theImageFilePath);
				if (aImageData == null)
					aImageData = CreateNewImageDataFromImageFilePath(theImageFilePath);
				AddSouceCodeImageLocation(aImageData, theSouceCodeImageLocation);
			}
			catch (System.Exception ex)
			{
				throw new GarbeLor("Add source code image location " + theSouceCodeImageLocation.ToString(SaveOptions.DisableFormatting) + " failed.", ex);
			}
		}
		private void AddSouceCodeImageLocation(XElement theImageData, XElement theSouceCodeImageLocation)
		{
			if (theImageData.Element("Documents") == null)
				theImageData.Add(new XElement("Documents"));
			// Inserts a copy, so the table's element stays detached and the result tree owns its
			// own node.
			theImageData.Element("Documents").Add(new XElement(theSouceCodeImageLocation));
		}
		#endregion SourceCode
#region FileSystem
		private void AddImagesFromFileSystem()
		{
			AddImagesFromTextImagesDirectorys();
		}
		private void AddImagesFromTextImagesDirectorys()
		{
			// Runs after all reference sources, so it only fills in images that no reference has
			// recorded.
			IList<string> aTextImagesDirectoryPaths = GetTextImagesDirectoryPaths();
			AddTextImagesToDocumentsImagesData(aTextImagesDirectoryPaths);
		}
		private IList<string> GetTextImagesDirectoryPaths()
		{
			// Seven directories are scanned: six under the images root and one under the
			// application root. Each must exist, because Directory.GetFiles throws otherwise and
			// the whole build fails.
			IList<string> aTextImagesDirectoryFilePaths = new List<string>();
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Documents\Images");
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Procedures\Images");
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\San24\Images");
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\SanTraining\Images");
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Studys\Images");
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Supplements\Images");
			aTextImagesDirectoryFilePaths.Add(PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Images");
			return aTextImagesDirectoryFilePaths;
		}
		private void AddTextImagesToDocumentsImagesData(IList<string> theTextImagesDirectoryPaths)
		{
			foreach (string aDirectoryPath in theTextImagesDirectoryPaths)
			{
				AddTextImagesToDocumentsImagesData(aDirectoryPath);
			}
		}
		private void AddTextImagesToDocumentsImagesData(string theTextImagesDirectoryPath)
		{
			// Only .png files directly in each directory are read.
			foreach (string anImageFilePath in Directory.GetFiles(theTextImagesDirectoryPath, "*.png", SearchOption.TopDirectoryOnly))
			{
				// A file that is already recorded keeps its entry and records. Any other file gets
				// an entry holding only File data. Because GetFiles builds its paths from the
				// directory argument, the match depends on that spelling being the same as the
				// stored FullName.
				if (GetImageDataFromImageFilePath(anImageFilePath) == null)
					AddTextImageToDocumentsImagesData(anImageFilePath);
			}
		}
		private void AddTextImageToDocumentsImagesData(string theImageFilePath)
		{
			CreateNewImageDataFromImageFilePath(theImageFilePath);
		}
		private XElement GetImageDataFromImageFilePath(string theImageFilePath)
		{
			// An exact, case-sensitive string comparison of the stored Path text with the
			// argument. It returns null when no entry matches and throws if two entries share the
			// path. The File null check passes over ImageData elements without a File child,
			// although CreateNewImageDataFromImageFilePath always adds one.
			return DocumentsImagesData.Elements("ImageData").Where(aItem => aItem.Element("File") != null && aItem.Element("File").Element("Path").Value == theImageFilePath).SingleOrDefault();
		}
		/// <summary>
		/// Appends a new entry and returns it so the caller can attach its record.
		/// </summary>
		private XElement CreateNewImageDataFromImageFilePath(string theImageFilePath)
		{
			XElement aImageData = new XElement("ImageData");
			FileInfo aFileInfo = new FileInfo(theImageFilePath);
			// FileExists is "True" or "False" from bool.ToString, taken at this moment, so
			// references to missing files are still recorded with False. Path is FullName, which
			// resolves ".." segments and turns forward slashes into backslashes. For example,
			// C:\App/Data/x.png becomes C:\App\Data\x.png.
			aImageData.Add(new XElement("File",
				new XAttribute("FileExists", aFileInfo.Exists.ToString()),
				new XElement("Path", aFileInfo.FullName),
				new XElement("Name", aFileInfo.Name),
				new XElement("Directory", aFileInfo.DirectoryName)));
			DocumentsImagesData.Add(aImageData);
			return aImageData;
		}
#endregion FileSystem
	}
}
