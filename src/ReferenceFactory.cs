/*
 * Collects citation and further-reading markers from XHTML articles and turns them into a
 * bibliography. Each marker is a div whose first attribute holds a semicolon-separated list.
 * GetListOfReferences stamps each marker div with a fresh uid, parses its list into a Reference
 * element chosen by class, and adds the article title and a shortened file path.
 * NormalizeReference then maps each Reference to a NormalizedReference with a display title,
 * details and a link. The public steps depend on each other in order: create normalized
 * references, number them, envelop them, then render the bibliography into the body and append
 * labels to the matching divs, which are found again through the uids stamped on that same
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Web.UI;
using System.Windows.Markup;
using TorneNex.SymeLix;

namespace TorneNex.SymeLix
{
	/// <summary>
	/// Holds no state of its own; its methods work on the elements passed in plus the shared path
	/// and bibliography providers. Each public method wraps any failure in a FormatException or
	/// GarbeLor whose message names the step.
	/// </summary>
	public class ReferenceFactory
	{
		#region public
		/// <summary>
		/// Scans the folder and all its subfolders for .xhtml files and concatenates their
		/// references in the order Directory.GetFiles returns them. Each loaded article gets a
		/// data-filepath attribute first, because the per-article overload reads it to build
		/// SourceFilePath. An empty folder gives an empty list, and any failure, including one
		/// malformed file, aborts the whole scan as a FormatException.
		/// </summary>
		public IList<XElement> GetListOfReferences(string theDirectroyOfInterest)
		{
			try
			{
				List<XElement> referencesSection = new List<XElement>();
				foreach (string filePath in Directory.GetFiles(theDirectroyOfInterest, "*.xhtml", SearchOption.AllDirectories))
				{
					// Paths that no longer exist when checked are skipped without error.
					if (File.Exists(filePath))
					{

						XElement article = XElement.Load(filePath);
						article.Add(new XAttribute("data-filepath", filePath));

						referencesSection.AddRange(this.GetListOfReferences(article));						
					}
				}

				return referencesSection;
			}
			catch (Exception exc)
			{
				throw new FormatException("Get list of references from directory hierachy failed.", exc);
			}
		}

		/// <summary>
		/// Builds one Reference per marker div, in document order. The article needs exactly one
		/// XHTML title element, since Single throws on none or several, and a data-filepath
		/// attribute on its root. The directory overload supplies that attribute; other callers
		/// must add it themselves.
		/// </summary>
		public IList<XElement> GetListOfReferences(XElement theArticle)
		{
			try
			{
				IList<XElement> listOfReferences = new List<XElement>();
                foreach (XElement referenceTag in this.GetReferenceTags(theArticle))
                {
                    // The uid is added to the div inside the caller's own tree, so the article is
                    // changed. AddCitationLabelsToDocument later finds the div again by this
                    // attribute. It is appended after the existing attributes, so the marker
                    // attribute that ParseReferenceTag reads as the first one stays first.
                    referenceTag.Add(new XAttribute("data-citation-uid", this.CreateReferenceUid()));

                    XElement reference = this.ParseReferenceTag(referenceTag);
                    reference.Add(new XElement("SourceTitle", theArticle.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "title").Single().Value));
					// SourceFilePath keeps only the part of the path from the last Data\ folder
					// onward; see ReduceFilePath.
					reference.Add(new XElement("SourceFilePath", this.ReduceFilePath(theArticle.Attribute("data-filepath").Value)));

                    listOfReferences.Add(reference);
				}

				return listOfReferences;
			}
			catch (Exception exc)
			{
				throw new FormatException("Get list of references of article '" + theArticle.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "title").Single().Value + "' failed.", exc);
			}
		}

		/// <summary>
		/// Dispatches on the Class attribute that FinishReference moved there. The nine branches
		/// match the nine class names the Take methods write, so references built by
		/// GetListOfReferences never reach the fallback. Any other class returns an empty
		/// NormalizedReference with no attributes or children.
		/// </summary>
		public XElement NormalizeReference(XElement theReference)
		{
			try
			{
				string referenceClass = theReference.Attribute("Class").Value;

				if (referenceClass == "Bibliography") return this.NormalizeReferenceOfClassBibliography(theReference);
				else if (referenceClass == "Book") return this.NormalizeReferenceOfClassBook(theReference);
				else if (referenceClass == "Lecture") return this.NormalizeReferenceOfClassLecture(theReference);
				else if (referenceClass == "Mail") return this.NormalizeReferenceOfClassMail(theReference);
				else if (referenceClass == "ProductInformation") return this.NormalizeReferenceOfClassProductInformation(theReference);
				else if (referenceClass == "MeetingMinutes") return this.NormalizeReferenceOfClassMeetingMinutes(theReference);
				else if (referenceClass == "Newsletter") return this.NormalizeReferenceOfClassNewsletter(theReference);
				else if (referenceClass == "Newspaper") return this.NormalizeReferenceOfClassNewspaper(theReference);
				else if (referenceClass == "WebPage") return this.NormalizeReferenceOfClassWebPage(theReference);
				else return new XElement("NormalizedReference");
			}
			catch (Exception exc)
			{
				throw new FormatException("Normalize reference failed.", exc);
			}
		}

		/// <summary>
		/// Parses the given document and normalizes each reference, keeping document order. The
		/// document must carry a data-filepath attribute. It also gains data-citation-uid
		/// attributes on its marker divs, which AddCitationLabelsToDocument relies on later.
		/// </summary>
		public IList<XElement> CreateNormalizedReferences(XElement theDocument)
		{
			try
			{
				IList<XElement> normalizedReferences = new List<XElement>();
				foreach (XElement reference in this.GetListOfReferences(theDocument))
				{
					XElement normalizedReference = this.NormalizeReference(reference);
					normalizedReferences.Add(normalizedReference);
				}
				return normalizedReferences;
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Create normalized references of document '" + theDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "title").Single().Value + "' failed.", exc);
			}
		}

		/// <summary>
		/// Changes the given elements in place and returns the same list. Citations get consecutive
		/// bracketed labels in list order. Further readings get the fixed label Aa and do not
		/// advance the counter. Example: Citation, FurtherReading, Citation gives [1], Aa, [2].
		/// </summary>
		public IList<XElement> NumberNormalizedReferences(IList<XElement> theNormalizedReferences)
		{
			try
			{
				int referenceNumber = 0;
				foreach (XElement normalizedReference in theNormalizedReferences)
				{
					// Every element needs a Type attribute; an element without one fails here.
					if (normalizedReference.Attribute("Type").Value == "Citation")
					{
						referenceNumber++;
						normalizedReference.Add(new XElement("ReferenceDisplayLabel", string.Format("[" + referenceNumber.ToString() + "]")));
					}
					else
					{
						normalizedReference.Add(new XElement("ReferenceDisplayLabel", "Aa"));
					}
				}

				return theNormalizedReferences;
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Number normalized references failed.", exc);
			}
		}

		/// <summary>
		/// Adds each normalized reference as a child of a new References root, in list order. Both
		/// the stylesheet in AddBibliographyToDocument and AddCitationLabelsToDocument read this
		/// root.
		/// </summary>
		public XElement EnvelopReferences(IList<XElement> aNormalizedReferences)
		{
			try
			{
				XElement references = new XElement("References");
				foreach (XElement normalizedReference in aNormalizedReferences)
				{
					references.Add(normalizedReference);
				}

				return references;
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Envelop " + aNormalizedReferences.Count().ToString() + "'D normalized references failed.", exc);
			}
		}

		/// <summary>
		/// Serializes the envelope and transforms it with the ReferenceSection-Xhtml stylesheet in
		/// the application's Data\Xslt folder. The text of the returned writer is parsed and
		/// appended to the document's body. The body must be a direct child of the root in the
		/// XHTML namespace. The document is changed in place and also returned.
		/// </summary>
		public XElement AddBibliographyToDocument(XElement theDocument, XElement theEnvelopedReferences)
		{
			try
			{
				// XElement.Parse needs the stylesheet output to be a single root element, or it
				// throws.
				XElement referencesSection = XElement.Parse(DocumentTransformerFactory.TransformToWriter(new StringReader(theEnvelopedReferences.ToString()), PathProvider.Instance.ApplicationRootDirectoryPath + "\\Data\\Xslt\\ReferenceSection-Xhtml.xslt", null, new StringWriter()).ToString());
                theDocument.Element(XhtmlDocumentProvider.XhtmlNamespace + "body").Add(referencesSection);

				return theDocument;
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Add bibliography to document '" + theDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "title").Single().Value + "' failed.", exc);
			}
		}

		/// <summary>
		/// For each citation in the envelope, finds the one div whose data-citation-uid equals the
		/// reference's ReferenceUid and appends a space and the display label to the text of the
		/// last span inside it. Further-reading references are skipped, so their divs get no label.
		/// Single throws unless exactly one div matches, so this must be the same document whose
		/// divs were stamped in CreateNormalizedReferences.
		/// </summary>
		public XElement AddCitationLabelsToDocument(XElement theDocument, XElement theEnvelopedReferences)
		{
			try
			{
				foreach (XElement aRefernece in theEnvelopedReferences.Elements("NormalizedReference").Where(aItem => aItem.Attribute("Type").Value == "Citation"))
				{
					XElement mediaObject = theDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").Where(aDiv => ((aDiv.Attribute("data-citation-uid") != null) && ((aDiv.Attribute("data-citation-uid").Value == aRefernece.Attribute("ReferenceUid").Value)))).Single();
					XElement caption = mediaObject.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "span").Last();
					// Setting Value replaces all content of the span with plain text, so any child
					// markup inside it is flattened. Example: a caption Figure with label [2]
					// becomes Figure [2].
					caption.Value = caption.Value + " " + aRefernece.Element("ReferenceDisplayLabel").Value;
				}

				return theDocument;
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Add citation labels to document '" + theDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "title").Single().Value + "' failed.", exc);
			}
		}
		#endregion

		#region private

		#region GetListOfReferences(XElement theArticle)
		/// <summary>
		/// Yields the word Reference followed by a new GUID in its default hyphenated form, so each
		/// marker gets a distinct key across articles and runs.
		/// </summary>
		private string CreateReferenceUid()
		{
			return "Reference" + Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Cuts the path so it starts at the last occurrence of Data\, dropping everything before
		/// it. Example: a path ending in \Site\Data\Articles\a.xhtml becomes Data\Articles\a.xhtml.
		/// The match is case-sensitive and needs a backslash separator; a path without it throws.
		/// </summary>
		private string ReduceFilePath(string theFilePath)
		{
			int subpathIndex = theFilePath.LastIndexOf("Data\\");

			if (subpathIndex == -1) throw new FormatException("Given file path '" + theFilePath + "' does not contain subdirectory 'Data'.");

			return theFilePath.Remove(0, subpathIndex);
		}
		#endregion

		#region NormalizeReference(XElement theReference)
		/// <summary>
		/// A bibliography tag carries only a title key and a section. Author, edition and place
		/// come from the shared bibliography data, looked up by that title. The link is the text
		/// Information.List.Bibliography:: followed by the title.
		/// </summary>
		private XElement NormalizeReferenceOfClassBibliography(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", this.CreateBibliographyReferenceDisplayTitle(theReference)));
			normalizedReference.Add(new XElement("ReferenceDetails", this.CreateBibliographyReferenceDetails(theReference)));
			normalizedReference.Add(new XElement("ReferenceLink", "Information.List.Bibliography::" + theReference.Element("Title").Value));

			return normalizedReference;
		}

		/// <summary>
		/// Starts every per-class result with the Class, Type and ReferenceUid attributes and with
		/// copies of SourceTitle and SourceFilePath. The XElement copy constructor duplicates those
		/// elements, so the source Reference keeps its own.
		/// </summary>
		private XElement CreateNewNormalizeReference(XElement theReference)
		{
			XElement normalizedReference = new XElement("NormalizedReference");
			normalizedReference.Add(new XAttribute("Class", theReference.Attribute("Class").Value));
			normalizedReference.Add(new XAttribute("Type", theReference.Attribute("Type").Value));
			normalizedReference.Add(new XAttribute("ReferenceUid", theReference.Attribute("ReferenceUid").Value));
			normalizedReference.Add(new XElement(theReference.Element("SourceTitle")));
			normalizedReference.Add(new XElement(theReference.Element("SourceFilePath")));

			return normalizedReference;
		}

		/// <summary>
		/// Finds the single bibliography entry whose DisplayTitle attribute equals the reference's
		/// Title; no match or several matches throw. The author list is used when it is non-empty,
		/// otherwise the editor followed by (Hg.). Traced with Autoren A, DisplayTitle T, Auflage
		/// 2, Erscheinungsorte P and Erscheinungsjahr Y, the result is A: T: 2. Aufl.P: Y. With an
		/// empty Auflage it is A: T: P: Y.
		/// </summary>
		private string CreateBibliographyReferenceDisplayTitle(XElement theReference)
		{
			try
			{
				StringBuilder displayTitle = new StringBuilder("");

				XElement bibliographyEntry = (from aItem in BibliographyProvider.Instance.BibliographyData.Elements() where aItem.Attribute("DisplayTitle").Value == theReference.Element("Title").Value select aItem).Single();

                if (!string.IsNullOrEmpty(bibliographyEntry.Element("Autoren").Value))
                {
                    displayTitle.Append(bibliographyEntry.Element("Autoren").Value);
                }
                else
                {
                    displayTitle.AppendFormat(bibliographyEntry.Element("Herausgeber").Value + " (Hg.)");
                }
                displayTitle.AppendFormat(": " + bibliographyEntry.Attribute("DisplayTitle").Value);
				displayTitle.Append(": ");
				if (!string.IsNullOrEmpty(bibliographyEntry.Element("Auflage").Value)) displayTitle.AppendFormat(bibliographyEntry.Element("Auflage").Value + ". Aufl.");
                displayTitle.AppendFormat(bibliographyEntry.Element("Erscheinungsorte").Value + ": ");
				displayTitle.Append(bibliographyEntry.Element("Erscheinungsjahr").Value);

				return displayTitle.ToString();
			}
			catch (Exception exc)
			{
				throw new Exception("Create bibliography reference display title from reference information '" + theReference.ToString(SaveOptions.DisableFormatting) + "' failed.", exc);
			}
		}

		/// <summary>
		/// Always contains the section, followed by a comma and the pages when the tag had a fourth
		/// value. A three-value tag gives only the section.
		/// </summary>
		private string CreateBibliographyReferenceDetails(XElement theReference) 
		{
			StringBuilder details = new StringBuilder("");
			details.Append(theReference.Element("Section").Value);
			if (theReference.Element("Pages") != null) details.AppendFormat(", " + theReference.Element("Pages").Value);

			return details.ToString();
		}

		/// <summary>
		/// Book tags always have Section and Pages, because the book test requires at least six
		/// values. ReferenceDetails is therefore always the section, a comma and the pages.
		/// ReferenceLink is left empty.
		/// </summary>
		private XElement NormalizeReferenceOfClassBook(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", this.CreateBookReferenceDisplayTitle(theReference)));
			normalizedReference.Add(new XElement("ReferenceDetails", theReference.Element("Section").Value + ", " + theReference.Element("Pages").Value));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// Uses Author when the tag had a seventh value, otherwise the publisher marked (Hg.).
		/// Example: Author A, Title T, Publisher P and ReleaseYear Y give A: T: P Y; without an
		/// author the result is P (Hg.): T: P Y. Isbn is not used here.
		/// </summary>
		private string CreateBookReferenceDisplayTitle(XElement theReference)
		{
			StringBuilder displayTitle = new StringBuilder("");
			if (theReference.Element("Author") != null)
			{
				displayTitle.Append(theReference.Element("Author").Value);
			}
			else
			{
				displayTitle.AppendFormat(theReference.Element("Publisher").Value + " (Hg.)");
			}
			displayTitle.AppendFormat(": " + theReference.Element("Title").Value + ": " + theReference.Element("Publisher").Value + " " + theReference.Element("ReleaseYear").Value);

			return displayTitle.ToString();
		}

		/// <summary>
		/// The display title reads Lecturer: Title: Presentation am Date; details and link stay
		/// empty.
		/// </summary>
		private XElement NormalizeReferenceOfClassLecture(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("Lecturer").Value + ": " + theReference.Element("Title").Value + ": " + theReference.Element("Presentation").Value + " am " + theReference.Element("Date").Value));
			normalizedReference.Add(new XElement("ReferenceDetails"));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// The display title is the sender, the organisation, the phrase Mail vom with the date,
		/// then the subject. Details and link stay empty.
		/// </summary>
		private XElement NormalizeReferenceOfClassMail(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("SenderName").Value + " - " + theReference.Element("SenderOrganisation").Value + ", Mail vom  " + theReference.Element("Date").Value + ": " + theReference.Element("Subject").Value));
			normalizedReference.Add(new XElement("ReferenceDetails"));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// The display title uses the Type child element, which holds the tag's second value. It is
		/// separate from the Type attribute that CreateNewNormalizeReference copies.
		/// </summary>
		private XElement NormalizeReferenceOfClassProductInformation(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("Producer").Value + " - " + theReference.Element("Type").Value + ": " + theReference.Element("Title").Value));
			normalizedReference.Add(new XElement("ReferenceDetails", this.CreateProductInformationReferenceDetails(theReference)));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// Section and pages are both optional. Five values give an empty string, six give only the
		/// section, and seven give the section, a comma and the pages.
		/// </summary>
		private string CreateProductInformationReferenceDetails(XElement theReference)
		{
			StringBuilder details = new StringBuilder("");
			if (theReference.Element("Section") != null) details.AppendFormat(theReference.Element("Section").Value ?? "");
			if (theReference.Element("Pages") != null) details.AppendFormat(", " + theReference.Element("Pages").Value);

			return details.ToString();
		}

		/// <summary>
		/// The display title combines the moderator, the recorder with the recording date, the
		/// subject, the meeting type and the meeting date. It reads MettingDate under the same name
		/// the Take method writes.
		/// </summary>
		private XElement NormalizeReferenceOfClassMeetingMinutes(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("NameOfModerator").Value + " (Moderator), " + theReference.Element("NameOfRecorder").Value + " (Protokoll " + theReference.Element("RecordingDate").Value + "): " + theReference.Element("Subject").Value + ": " + theReference.Element("MeetingType").Value + " vom " + theReference.Element("MettingDate").Value));
			normalizedReference.Add(new XElement("ReferenceDetails"));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// The display title is the publisher, the identification, Rundschreiben vom with the date,
		/// then the subject.
		/// </summary>
		private XElement NormalizeReferenceOfClassNewsletter(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("Publisher").Value + " - " + theReference.Element("Identification").Value + ", Rundschreiben vom " + theReference.Element("Date").Value + ": " + theReference.Element("Subject").Value));
			normalizedReference.Add(new XElement("ReferenceDetails"));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// The display title reads Author: Title: in Paper Issue; the pages go to the details.
		/// </summary>
		private XElement NormalizeReferenceOfClassNewspaper(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("Author").Value + ": " + theReference.Element("Title").Value + ": in " + theReference.Element("Paper").Value + " " + theReference.Element("Issue").Value));
			normalizedReference.Add(new XElement("ReferenceDetails", this.CreateNewspaperReferenceDetails(theReference)));
			normalizedReference.Add(new XElement("ReferenceLink"));

			return normalizedReference;
		}

		/// <summary>
		/// Pages are always present for newspaper tags, followed by a comma and the subtitle when
		/// the tag had a seventh value.
		/// </summary>
		private string CreateNewspaperReferenceDetails(XElement theReference)
		{
			StringBuilder details = new StringBuilder("");
			details.Append(theReference.Element("Pages").Value);
			if (theReference.Element("SubTitle") != null) details.AppendFormat(", " + theReference.Element("SubTitle").Value);

			return details.ToString();		
		}

		/// <summary>
		/// The CallDate attribute is passed to Add on the normalized reference, not to the title
		/// element, so it ends up on NormalizedReference. Its value still carries the abgerufen
		/// prefix that the web page test checks. The URL becomes ReferenceLink.
		/// </summary>
		private XElement NormalizeReferenceOfClassWebPage(XElement theReference)
		{
			XElement normalizedReference = this.CreateNewNormalizeReference(theReference);

			normalizedReference.Add(new XElement("ReferenceDisplayTitle", theReference.Element("Provider").Value + ": " + theReference.Element("Title").Value), new XAttribute("CallDate", theReference.Element("CallDate").Value));
			normalizedReference.Add(new XElement("ReferenceDetails", this.CreateWebPageReferenceDetails(theReference)));
			normalizedReference.Add(new XElement("ReferenceLink", theReference.Element("Url").Value));

			return normalizedReference;
		}

		/// <summary>
		/// Returns null when there is no subtitle, which gives an empty ReferenceDetails element.
		/// </summary>
		private string CreateWebPageReferenceDetails(XElement theReference)
		{
			return theReference.Element("SubTitle") != null ? theReference.Element("SubTitle").Value : null;
		}
		#endregion

		#region GetReferenceTags(XElement theArticle)
		/// <summary>
		/// Selects every div carrying data-citation or data-further-reading anywhere in the
		/// article, in document order. ToList fixes the set before the caller adds uid attributes
		/// to these divs.
		/// </summary>
		private IList<XElement> GetReferenceTags(XElement theArticle)
		{
			return (from aDiv in theArticle.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div") where aDiv.Attribute("data-citation") != null || aDiv.Attribute("data-further-reading") != null select aDiv).ToList();
		}
		#endregion

		#region ParseReferenceTag(XElement theReferenceTag) 
		/// <summary>
		/// Builds a Reference with Type and ReferenceUid attributes, then the class-specific
		/// children. The data comes from the value of the div's first attribute split on
		/// semicolons, so no field can contain a semicolon, and empty fields are kept as empty
		/// strings. Example: Buch;T;S;Seite 5;P;Y yields six values and takes the Book branch.
		/// </summary>
		private XElement ParseReferenceTag(XElement theReferenceTag)
		{
            XElement reference = new XElement("Reference");
            reference.Add(new XAttribute("Type", this.GetReferenceType(theReferenceTag)));
			reference.Add(new XAttribute("ReferenceUid", theReferenceTag.Attribute("data-citation-uid").Value));

			IList<string> referenceValues = theReferenceTag.Attributes().First().Value.Split(';');
			reference.Add(this.GetReferenceTagData(referenceValues));

			// FinishReference turns the Class child into the attribute that NormalizeReference
			// dispatches on.
			this.FinishReference(reference);

			return reference;		
		}

        /// <summary>
        /// Only the first attribute is examined, so the marker attribute must come first on the
        /// div. Any other first attribute throws, even when a marker attribute appears later.
        /// </summary>
        private string GetReferenceType(XElement theReferenceTag)
        {
            if (theReferenceTag.Attributes().First().Name == "data-citation")
            {
                return "Citation";
            }
            else if (theReferenceTag.Attributes().First().Name == "data-further-reading")
			{
				return "FurtherReading";
			}
			else
            {
				throw new IndexOutOfRangeException(string.Format("Get reference type failed, '{0}' is not valid (expected: {{'data-citation', 'data-further-reading'}}).", theReferenceTag.Attributes().First().Name));
            }
        }

        /// <summary>
        /// Chooses the parser from the first value, compared case-sensitively. Each branch writes
        /// its own class name, for example Buch becomes Book, www becomes WebPage and Zeitschrift
        /// becomes Newspaper.
        /// </summary>
        private IList<XElement> GetReferenceTagData(IList<string> theReferenceValues)
		{
            if (theReferenceValues[0] == "Bibliography")
			{
				return this.ParseBibliographyReferenceTagData(theReferenceValues);
			}
			else if (theReferenceValues[0] == "www")
			{
				return this.ParseWebPageReferenceTagData(theReferenceValues);
			}
            else if (theReferenceValues[0] == "Zeitschrift")
			{
				return this.ParseNewspaperReferenceTagData(theReferenceValues);
			}
			else if (theReferenceValues[0] == "Buch")
			{
				return this.ParseBookReferenceTagData(theReferenceValues);
			}
            else if (theReferenceValues[0] == "Mail")
			{
				return this.ParseMailReferenceTagData(theReferenceValues);
			}
			else if (theReferenceValues[0] == "Produktinformation")
			{
				return this.ParseProductInformationReferenceTagData(theReferenceValues);
			}
            else if (theReferenceValues[0] == "Rundschreiben")
			{
				return this.ParseNewsletterReferenceTagData(theReferenceValues);
			}
			else if (theReferenceValues[0] == "Besprechungsprotokoll")
			{
				return this.ParseMeetingMinutesReferenceTagData(theReferenceValues);
			}
			else if (theReferenceValues[0] == "Vortrag")
			{
				return this.ParseLectureReferenceTagData(theReferenceValues);
			}
			else
			{
				throw new IndexOutOfRangeException("Get reference class failed, '" + theReferenceValues[0] + "' is not valid (expected: {'Besprechungsprotokoll', 'Bibliography', 'Buch', 'Mail', 'Produktinformation', 'Rundschreiben', 'Vortrag', 'www', 'Zeitschrift'}).");
			}
		}

		/// <summary>
		/// Each Parse method runs its Test first, so the Take step can index values without its own
		/// bounds checks. Either failure is wrapped in a FormatException that names the class.
		/// </summary>
		private IList<XElement> ParseBibliographyReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestBibliographyReferenceTagData(theReferenceValues);
				return this.TakeBibliographyReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse bibliography reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Accepts three or four values; a fourth value, the pages, must start with Seite.
		/// </summary>
		private void TestBibliographyReferenceTagData(IList<string> theReferenceValues)
		{
			if (!((theReferenceValues.Count == 4) || (theReferenceValues.Count == 3))) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 3'D or 4'D).", theReferenceValues.Count));
			if(theReferenceValues.Count == 4 && !(theReferenceValues[3].StartsWith("Seite"))) throw new Exception("Value 3'D '" + theReferenceValues[3] + "' out of format (expected: starting with 'Seite').");
		}

		/// <summary>
		/// Index 0 is the class key and is not stored; indices 1 and 2 become Title and Section.
		/// </summary>
		private IList<XElement> TakeBibliographyReferenceTagData(IList<string> theReferenceValues)
		{       
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "Bibliography"));	
			data.Add(new XElement("Title", theReferenceValues[1]));
			data.Add(new XElement("Section", theReferenceValues[2]));
			if(theReferenceValues.Count == 4) data.Add(new XElement("Pages", theReferenceValues[3]));

			return data;
		}

		private IList<XElement> ParseBookReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestBookReferenceTagData(theReferenceValues);
				return this.TakeBookReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse book reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Accepts six to eight values and requires the pages at index 3 to start with Seite.
		/// </summary>
		private void TestBookReferenceTagData(IList<string> theReferenceValues)
		{
			if (!((theReferenceValues.Count == 6) || (theReferenceValues.Count == 7) || (theReferenceValues.Count == 8))) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 6'D, 7'D or 8'D).", theReferenceValues.Count));
			if (!(theReferenceValues[3].StartsWith("Seite"))) throw new Exception("Value 3'D '" + theReferenceValues[3] + "' out of format (expected: starting with 'Seite').");
		}

		/// <summary>
		/// Values 6 and 7, when present, become Author and Isbn. Isbn is stored but not read by the
		/// normalizer.
		/// </summary>
		private IList<XElement> TakeBookReferenceTagData(IList<string> theReferenceValues)
		{        
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "Book"));	
			data.Add(new XElement("Title", theReferenceValues[1]));
			data.Add(new XElement("Section", theReferenceValues[2]));
			data.Add(new XElement("Pages", theReferenceValues[3]));
			data.Add(new XElement("Publisher", theReferenceValues[4]));
			data.Add(new XElement("ReleaseYear", theReferenceValues[5]));
			if(theReferenceValues.Count > 6) data.Add(new XElement("Author", theReferenceValues[6]));
			if (theReferenceValues.Count > 7) data.Add(new XElement("Isbn", theReferenceValues[7]));

			return data;
		}

		private IList<XElement> ParseMailReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestMailReferenceTagData(theReferenceValues);
				return this.TakeMailReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse mail reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Needs exactly five values, with a yyyy-MM-dd date last. TryParseExact rejects other
		/// layouts and days that do not exist.
		/// </summary>
		private void TestMailReferenceTagData(IList<string> theReferenceValues)
		{
			if (!(theReferenceValues.Count == 5)) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 5'D).", theReferenceValues.Count));
			DateTime date;
			if (!DateTime.TryParseExact(theReferenceValues[4], "yyyy-MM-dd", new System.Globalization.CultureInfo("de-de"), System.Globalization.DateTimeStyles.None, out date)) throw new Exception("Value 4'D '" + theReferenceValues[4] + "' is not a valid date (expected: 'yyyy-mm-dd').");
		}

		private IList<XElement> TakeMailReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "Mail"));
			data.Add(new XElement("SenderName", theReferenceValues[1]));
			data.Add(new XElement("SenderOrganisation", theReferenceValues[2]));
			data.Add(new XElement("Subject", theReferenceValues[3]));
			data.Add(new XElement("Date", theReferenceValues[4]));

			return data;
		}

		private IList<XElement> ParseProductInformationReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestProductInformationReferenceTagData(theReferenceValues);
				return this.TakeProductInformationReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse product information reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Accepts five to seven values; only a seventh value, the pages, is checked for format.
		/// </summary>
		private void TestProductInformationReferenceTagData(IList<string> theReferenceValues)
		{
			if (!((theReferenceValues.Count == 5) || (theReferenceValues.Count == 6) || (theReferenceValues.Count == 7))) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 5'D, 6'D or 7'D).", theReferenceValues.Count));
			if (theReferenceValues.Count == 7 && !(theReferenceValues[6].StartsWith("Seite"))) throw new Exception("Value 6'D '" + theReferenceValues[6] + "' out of format (expected: starting with 'Seite').");
		}

		/// <summary>
		/// Index 4 is not stored. Section comes from index 5 and Pages from index 6, each only when
		/// present.
		/// </summary>
		private IList<XElement> TakeProductInformationReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "ProductInformation"));
			data.Add(new XElement("Type", theReferenceValues[1]));
			data.Add(new XElement("Title", theReferenceValues[2]));
			data.Add(new XElement("Producer", theReferenceValues[3]));
			if (theReferenceValues.Count > 5) data.Add(new XElement("Section", theReferenceValues[5]));
			if(theReferenceValues.Count > 6) data.Add(new XElement("Pages", theReferenceValues[6]));

			return data;
		}

		private IList<XElement> ParseMeetingMinutesReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestMeetingMinutesReferenceTagData(theReferenceValues);
				return this.TakeMeetingMinutesReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse meeting minutes reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Needs seven values, with the meeting date at index 2 and the recording date at index 6,
		/// both in yyyy-MM-dd form.
		/// </summary>
		private void TestMeetingMinutesReferenceTagData(IList<string> theReferenceValues)
		{
			if (!(theReferenceValues.Count == 7)) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 7'D).", theReferenceValues.Count));
			DateTime date;
			if (!DateTime.TryParseExact(theReferenceValues[2], "yyyy-MM-dd", new System.Globalization.CultureInfo("de-de"), System.Globalization.DateTimeStyles.None, out date)) throw new Exception("Value 2'D '" + theReferenceValues[2] + "' is not a valid date (expected: 'yyyy-mm-dd').");
			if (!DateTime.TryParseExact(theReferenceValues[6], "yyyy-MM-dd", new System.Globalization.CultureInfo("de-de"), System.Globalization.DateTimeStyles.None, out date)) throw new Exception("Value 6'D '" + theReferenceValues[6] + "' is not a valid date (expected: 'yyyy-mm-dd').");
		}

		private IList<XElement> TakeMeetingMinutesReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "MeetingMinutes"));
			data.Add(new XElement("MeetingType", theReferenceValues[1]));
			data.Add(new XElement("MettingDate", theReferenceValues[2]));
			data.Add(new XElement("Subject", theReferenceValues[3]));
			data.Add(new XElement("NameOfModerator", theReferenceValues[4]));
			data.Add(new XElement("NameOfRecorder", theReferenceValues[5]));
			data.Add(new XElement("RecordingDate", theReferenceValues[6]));

			return data;
		}

		private IList<XElement> ParseLectureReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestLectureReferenceTagData(theReferenceValues);
				return this.TakeLectureReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse lecture reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Needs exactly five values, the last a yyyy-MM-dd date.
		/// </summary>
		private void TestLectureReferenceTagData(IList<string> theReferenceValues)
		{
			if (!(theReferenceValues.Count == 5)) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 5'D).", theReferenceValues.Count));
			DateTime date;
			if (!DateTime.TryParseExact(theReferenceValues[4], "yyyy-MM-dd", new System.Globalization.CultureInfo("de-de"), System.Globalization.DateTimeStyles.None, out date)) throw new Exception("Value 4'D '" + theReferenceValues[4] + "' is not a valid date (expected: 'yyyy-mm-dd').");
		}

		private IList<XElement> TakeLectureReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "Lecture"));
			data.Add(new XElement("Presentation", theReferenceValues[1]));
			data.Add(new XElement("Title", theReferenceValues[2]));
			data.Add(new XElement("Lecturer", theReferenceValues[3]));
			data.Add(new XElement("Date", theReferenceValues[4]));

			return data;
		}

		private IList<XElement> ParseNewsletterReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestNewsletterReferenceTagData(theReferenceValues);
				return this.TakeNewsletterReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse newsletter reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Needs exactly five values, the last a yyyy-MM-dd date.
		/// </summary>
		private void TestNewsletterReferenceTagData(IList<string> theReferenceValues)
		{
			if (!(theReferenceValues.Count == 5)) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 5'D).", theReferenceValues.Count));
			DateTime date;
			if (!DateTime.TryParseExact(theReferenceValues[4], "yyyy-MM-dd", new System.Globalization.CultureInfo("de-de"), System.Globalization.DateTimeStyles.None, out date)) throw new Exception("Value 4'D '" + theReferenceValues[4] + "' is not a valid date (expected: 'yyyy-mm-dd').");
		}

		private IList<XElement> TakeNewsletterReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "Newsletter"));
			data.Add(new XElement("Publisher", theReferenceValues[1]));
			data.Add(new XElement("Identification", theReferenceValues[2]));
			data.Add(new XElement("Subject", theReferenceValues[3]));
			data.Add(new XElement("Date", theReferenceValues[4]));

			return data;
		}

		private IList<XElement> ParseNewspaperReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestNewspaperReferenceTagData(theReferenceValues);
				return this.TakeNewspaperReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse newspaper reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Accepts six or seven values, with the pages at index 3 starting with Seite; a seventh
		/// value is the optional subtitle.
		/// </summary>
		private void TestNewspaperReferenceTagData(IList<string> theReferenceValues)
		{
			if (!((theReferenceValues.Count == 6) || (theReferenceValues.Count == 7))) throw new Exception(string.Format("Number of values {0}'D out of range (expected: 6'D or 7'D).", theReferenceValues.Count));
			if (!(theReferenceValues[3].StartsWith("Seite"))) throw new Exception("Value 3'D '" + theReferenceValues[3] + "' out of format (expected: starting with 'Seite').");
		}

		private IList<XElement> TakeNewspaperReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "Newspaper"));
			data.Add(new XElement("Paper", theReferenceValues[1]));
			data.Add(new XElement("Issue", theReferenceValues[2]));
			data.Add(new XElement("Pages", theReferenceValues[3]));
			data.Add(new XElement("Title", theReferenceValues[4]));
			data.Add(new XElement("Author", theReferenceValues[5]));
			if(theReferenceValues.Count > 6) data.Add(new XElement("SubTitle", theReferenceValues[6]));

			return data;
		}

		private IList<XElement> ParseWebPageReferenceTagData(IList<string> theReferenceValues)
		{
			try
			{
				this.TestWebPageReferenceTagData(theReferenceValues);
				return this.TakeWebPageReferenceTagData(theReferenceValues);
			}
			catch (Exception exc)
			{
				throw new FormatException("Parse web page reference tag data failed.", exc);
			}
		}

		/// <summary>
		/// Accepts five or six values. Index 4 must be abgerufen and a space, followed by a
		/// yyyy-MM-dd date. The prefix is ten characters, so Substring(10, 10) takes exactly the
		/// date. A shorter value makes Substring throw, which the Parse wrapper turns into a
		/// FormatException. Characters after the date are not checked.
		/// </summary>
		private void TestWebPageReferenceTagData(IList<string> theReferenceValues)
		{
			if (!((theReferenceValues.Count == 6) || (theReferenceValues.Count == 5))) throw new Exception(string.Format("Number of values {0}'D of link '{1}' out of range (expected: 5'D or 6'D).", theReferenceValues.Count, theReferenceValues[1]));
			DateTime date;
			if (!(theReferenceValues[4].StartsWith("abgerufen ") && DateTime.TryParseExact(theReferenceValues[4].Substring(10, 10), "yyyy-MM-dd", new System.Globalization.CultureInfo("de-de"), System.Globalization.DateTimeStyles.None, out date))) throw new Exception("Value 4'D '" + theReferenceValues[4] + "' is not a valid date (expected: 'abgerufen yyyy-mm-dd').");
		}

		/// <summary>
		/// Url, provider and title come from indices 1 to 3, and CallDate keeps the whole abgerufen
		/// text.
		/// </summary>
		private IList<XElement> TakeWebPageReferenceTagData(IList<string> theReferenceValues)
		{
			IList<XElement> data = new List<XElement>();

			data.Add(new XElement("Class", "WebPage"));
			data.Add(new XElement("Url", theReferenceValues[1]));
			data.Add(new XElement("Provider", theReferenceValues[2]));
			data.Add(new XElement("Title", theReferenceValues[3]));
			data.Add(new XElement("CallDate", theReferenceValues[4]));
			if(theReferenceValues.Count == 6) data.Add(new XElement("SubTitle", theReferenceValues[5]));
			return data;
		}

		/// <summary>
		/// Moves the Class child written by the Take methods into an attribute of the same name,
		/// leaving only data children. CreateNewNormalizeReference and NormalizeReference both read
		/// that attribute.
		/// </summary>
		private void FinishReference(XElement theReference)
		{
			theReference.Add(new XAttribute("Class", theReference.Element("Class").Value));
			theReference.Element("Class").Remove();
		}
		#endregion
		#endregion
	}
}
