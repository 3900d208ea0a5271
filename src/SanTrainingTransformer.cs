/*
 * Turns training identifiers and topic ids into XAML elements for display. Index pages are chosen
 * from a "<section>.<list type>" identifier; data pages are chosen by the transformer name stored
 * on a topic. For the SanXhtmlTransformer path, the XHTML source is loaded and every paragraph of
 * class "Reference" is expanded in place. Each expansion inserts generated or copied content right
 * after the reference paragraph, then removes the paragraph. Failures at each level are wrapped in
 * GarbeLor with a message naming the input, so one bad reference ends up nested inside the
 * page-level error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix {
	/// <summary>
	/// Document Transformer
	/// </summary>
	public class SanTrainingTransformer {
		// -- Singleton design pattern --

		private static SanTrainingTransformer myInstance;

		private SanTrainingTransformer() {}

		/// <summary>
		/// Created on first access and reused afterwards, since the constructor is private.
		/// </summary>
		public static SanTrainingTransformer Instance {
			get {
				if( myInstance == null )
					myInstance = new SanTrainingTransformer();
				return myInstance;
			}
		}

		// -- Public methods --

		/// <summary>
		/// Gets Index Page XML Element from Uniform Document Identifier
		/// </summary>
		/// <param name="theUniformDocumentIdentifier"></param>
		/// <returns></returns>
		public XElement GetIndexPageXamlXElement( string theUniformDocumentIdentifier ) {
			try {
			// Splits on every dot, so "BasicTraining.SectionTopics" gives ["BasicTraining",
			// "SectionTopics"], while "A.B.C" gives three parts and is rejected just below.
			string[ ] aElements = theUniformDocumentIdentifier.Split( new String[ ] { "." }, StringSplitOptions.None );
			if( aElements.Length != 2 )
				throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "Format is not '<Section Name>.<Index List Type>' -" );
			else if( aElements[ 1 ] == "SectionTopics" && aElements[ 0 ] == "BasicTraining" )
				return GetTrainingSectionTopicsXamlElement( SanTrainingProvider.Instance.GetTrainingSectionTopicsData( aElements[ 0 ] ) );
			else if( aElements[ 1 ] == "SectionTopics" && aElements[ 0 ] == "ServiceTraining" )
				return GetTrainingSectionTopicsXamlElement( SanTrainingProvider.Instance.GetTrainingSectionTopicsData( aElements[ 0 ] ) );
			else if( aElements[ 1 ] == "SectionTopics" && aElements[ 0 ] == "Presentations" )
				return GetPresentationsSectionTopicsXamlElement( SanTrainingProvider.Instance.GetPresentationsSectionTopicsData( ) );
			// Reached when there are exactly two parts but no known pair matches, such as
			// "BasicTraining.Other". The Presentations case above ignores the section name when
			// fetching its data.
			throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", String.Format( "The Uniform Document Identifier '{0}' is not implemented - ", theUniformDocumentIdentifier ) ); 
			} catch( Exception e ) {
				// Every failure is rethrown with the identifier in the message, including the
				// argument errors thrown above and a null identifier failing in Split.
				throw new GarbeLor( String.Format( "Get XAML Topic from Uniform Document Identifier '{0}' failed.", theUniformDocumentIdentifier ), e );
			}
		}

		/// <summary>
		/// Gets data page XAML from a topic ID
		/// </summary>
		/// <param name="theTopicId">Fully qualified (containing all prefixes and suffixes)</param>
		/// <returns></returns>
		public XElement GetDataPageXamlXElement( string theTopicId ) {
			try {
			XElement aTopic = SanTrainingProvider.Instance.GetTopic( theTopicId );
			string aTransformer = SanTrainingProvider.GetTransformerName( aTopic );
			// Only three transformer names are accepted. "SanXhtmlTransformer" hands the engine
			// the loaded document after its references have been expanded, while
			// "XhtmlTransformer" hands the file path to the engine as it is.
			if( aTransformer == "SanXmlTransformer" )
				return XElement.Parse( GetDocumentXamlString( aTopic ) );
			else if( aTransformer == "SanXhtmlTransformer" )
				return XElement.Parse( XhtmlDocumentXamlEngine.GetDocumentXamlString( GetDocument( DocumentServer.GetXhtmlDocumentFilePath( SanTrainingProvider.GetSourceFileInfo( aTopic ).FullName ) ) ) );
			else if( aTransformer == "XhtmlTransformer" )
				return XElement.Parse( XhtmlDocumentXamlEngine.GetDocumentXamlString( DocumentServer.GetXhtmlDocumentFilePath( SanTrainingProvider.GetSourceFileInfo( aTopic ).FullName ) ) );
			else
				throw new ArgumentOutOfRangeException("aTransformer.", String.Format( "The transformer '{0}' is not implemented - ", aTransformer ) ); 
			} catch( Exception e ) {
				throw new GarbeLor( String.Format( "Get XAML Topic from Topic ID '{0}' failed.", theTopicId ), e );
			}
		}

		/// <summary>
		/// Gets the document from a XHTML file
		/// </summary>
		/// <param name="theFilePath"></param>
		/// <returns></returns>
		private XElement GetDocument( String theFilePath ) {
			// References are expanded on the loaded tree before it is returned, so callers receive
			// the expanded document.
			XElement aDocument = XhtmlDocumentProvider.GetDocument( theFilePath );
			TransformReferences( aDocument );
			return aDocument;
		}

		/// <summary>
		/// Transforms a references in the document
		/// </summary>
		/// <param name="theDocument"></param>
		private void TransformReferences( XElement theDocument ) {
			// Collected into a list first, because each transform removes its paragraph, and doing
			// that during a lazy Descendants walk would disturb the iteration.
			IList<XElement> aReferences = theDocument
				.Descendants( XhtmlDocumentProvider.XhtmlNamespace + "p" )
				.Where( aTag => aTag.Attribute( "class" ) != null &&  aTag.Attribute( "class" ).Value == "Reference" )
				.ToList( );
			for( int i = 0; i < aReferences.Count; i++ ) {
				TransformReference( aReferences[ i ] );
			}
		}

		/// <summary>
		/// Transforms a reference
		/// </summary>
		/// <param name="theReference"></param>
		private void TransformReference( XElement theReference ) {
			try {
				bool? aResult = null;
				// Expects a p > a > span path, where the span text looks like "Themes::X" and
				// splits into ["Themes", "X"]. A missing a or span throws here, and text with two
				// "::" separators gives three parts and is rejected.
				String[ ] aElements = theReference.Element( XhtmlDocumentProvider.XhtmlNamespace + "a" ).Element( XhtmlDocumentProvider.XhtmlNamespace + "span" ).Value.Split( new String[ ] { "::" }, StringSplitOptions.None );
				if( aElements.Length != 2 )
					throw new ArgumentOutOfRangeException( "xhtml:span/text().", "Format is not '<Type>::<parameters>' - " );
				// This test stands apart from the else-if chain below; for "Equipment" none of the
				// later tests match, so its result is kept.
				if( aElements[ 0 ]  == "Equipment" )
					aResult = TransformEquipmentReference( theReference, aElements[ 1 ] );
				if( aElements[ 0 ]  == "InstructionField" )
					aResult = TransformInstructionFieldReference( theReference, aElements[ 1 ] );
				else if( aElements[ 0 ]  == "InstructionFieldTime" )
					aResult = TransformInstructionFieldTimeReference( theReference, aElements[ 1 ] );
				else if( aElements[ 0 ] == "InstructionFieldChart" )
					aResult = TransformInstructionFieldChartReference( theReference, aElements[ 1 ] );
				else if( aElements[ 0 ]  == "LearningGoal" )
					aResult = TransformLearningGoalReference( theReference, aElements[ 1 ] );
				else if( aElements[ 0 ]  == "LearningProgram" )
					aResult = TransformLearningProgramReference( theReference, aElements[ 1 ] );
				else if( aElements[ 0 ]  == "Themes" )
					aResult = TransformThemesReference( theReference, aElements[ 1 ] );
				// An unknown type leaves the result null, which throws, so the reference paragraph
				// is left in place.
				if( !aResult.HasValue || !aResult.Value )
					throw new ArgumentOutOfRangeException("aUniformDocumentIdentifier.", string.Format( "The Uniform Document Identifier '{0}' is not implemented -", aElements[ 0 ] ) );
				// Removing the paragraph only after its replacement was added after it means the
				// new content takes its exact position.
				theReference.Remove( );
			} catch( Exception e ) {
				throw new GarbeLor( string.Format( "Transform San-Training reference '{0}' failed.", theReference.ToString( SaveOptions.DisableFormatting ) ), e );
			}
		}

		private bool? TransformEquipmentReference( XElement theReference, string theXhtmlFileName ) {
			return TransformXhtmlFileReference( theReference, "Equipment", theXhtmlFileName );
		}

		/// <summary>
		/// Transforms a instruction field reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theInstructionFieldCode"></param>
		private bool? TransformInstructionFieldReference( XElement theReference, string theInstructionFieldCode ) {
			try {	
				XElement aProgram = new XElement( XhtmlDocumentProvider.XhtmlNamespace + "ul" );
				// Each sequence needs "InstructionField" and "Title" attributes, otherwise a null
				// access throws and is wrapped below. Matching sequences are listed in title
				// order.
				foreach( XElement aSequence in SanTrainingProvider.Instance.Sequences
					.Where( aItem => aItem.Attribute( "InstructionField" ).Value == theInstructionFieldCode )
					.OrderBy( aItem => aItem.Attribute( "Title" ).Value ) ) {
					aProgram.Add( CreateModuleListItem( aSequence ) );
				}
				// The list is inserted even when no sequence matches, so an empty ul appears in
				// that case.
				theReference.AddAfterSelf( aProgram );
				return true;
			} catch( Exception e ) {
				throw new GarbeLor( string.Format( "Transform instruction field reference with code '{0}' failed.", theInstructionFieldCode ), e );
			}
		}

		private XElement CreateModuleListItem( XElement theModuleSequence ) {
			XElement aItem = new XElement( XhtmlDocumentProvider.XhtmlNamespace + "li" );
				// A title that the provider accepts as a topic sort id becomes a link; any other
				// title becomes plain text.
				if( SanTrainingProvider.IsTopicSortId( theModuleSequence.Attribute( "Title" ).Value ) ) {
					XElement aReference = new XElement( XhtmlDocumentProvider.XhtmlNamespace + "a" );
					aReference.Add( new XElement( XhtmlDocumentProvider.XhtmlNamespace + "span", theModuleSequence.Attribute( "Title" ).Value ) );
					aReference.Add( new XAttribute( "class", "UniformDocumentIdentifier" ) );
					// With Training "BasicTraining" and Title "X", the href becomes
					// "SanTrainingPage::BasicTraining.X".
					aReference.Add( new XAttribute( "href", String.Format( "SanTrainingPage::{0}.{1}", theModuleSequence.Attribute( "Training" ).Value, theModuleSequence.Attribute( "Title" ).Value ) ) );
					aItem.Add( aReference );
				} else {
					aItem.Add( new XElement( new XElement( XhtmlDocumentProvider.XhtmlNamespace + "span", theModuleSequence.Attribute( "Title" ).Value ) ) );
				}
			return aItem;
		}

		/// <summary>
		/// Transforms a instruction field time reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theInstructionFieldCode"></param>
		private bool? TransformInstructionFieldTimeReference( XElement theReference, string theInstructionFieldCode ) {
			try {
				// The provider's summed teaching units are written as text followed by the fixed
				// label " Unterrichtsstunden".
				theReference.AddAfterSelf( new XElement( XhtmlDocumentProvider.XhtmlNamespace + "p",	new XElement( XhtmlDocumentProvider.XhtmlNamespace + "span", SanTrainingProvider.Instance.GetSumOfInstructionFieldTeachingUnits( theInstructionFieldCode ).ToString( ) + " Unterrichtsstunden" ) ) );
				return true;
			} catch( Exception e ) {
				throw new GarbeLor( string.Format( "Transform instruction field time reference with code '{0}' failed.", theInstructionFieldCode ), e );
			}
		}

		/// <summary>
		/// Transforms a instruction field chart reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theInstructionFieldCode"></param>
		private bool? TransformInstructionFieldChartReference( XElement theReference, string theInstructionFieldCode ) {
			try {
				// The code "Overview" selects totals over all instruction fields instead of a
				// single field.
				List<double> aDistribution = CalculateSumOfInstructionMethods( theInstructionFieldCode );
				XElement aChartArea = InstructionFieldChartProvider.Instance.GetChartArea( aDistribution );
				// Only the first element named "Drawing", with no namespace, gets the title, and
				// First throws when the chart has none.
				aChartArea.Descendants( "Drawing" ).First( ).Add( new XAttribute( "Title", String.Format( "Lernfeld - {0}", theInstructionFieldCode ) ) );
				theReference.AddAfterSelf( aChartArea );
				return true;
			} catch( Exception e ) {
				throw new GarbeLor( string.Format( "Transform instruction field chart reference with code '{0}' failed.", theInstructionFieldCode ), e );
			}
		}

		private List<double> CalculateSumOfInstructionMethods( String theInstructionFieldCode ) {
				if( theInstructionFieldCode == "Overview" )
					return SanTrainingProvider.Instance.GetSumsOfInstructionMethods( );
				else
				return SanTrainingProvider.Instance.GetSumsOfInstructionMethods( theInstructionFieldCode );
		}

		/// <summary>
		/// Transforms a learning goal reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theXhtmlFileName"></param>
		private bool? TransformLearningGoalReference( XElement theReference, string theXhtmlFileName ) {
			return TransformXhtmlFileReference( theReference, "LearningGoal", theXhtmlFileName );
		}

		/// <summary>
		/// Transforms a Learning Program Reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theXhtmlFileName"></param>
		/// <returns></returns>
		private bool? TransformLearningProgramReference( XElement theReference, string theXhtmlFileName ) {
			return TransformXhtmlFileReference( theReference, "LearningProgram", theXhtmlFileName );
		}

		/// <summary>
		/// Transforms a theme reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theSequenceName"></param>
		private bool? TransformThemesReference( XElement theReference, string theSequenceName ) {
			try {
				// With no themes, a paragraph holding "keine" is inserted instead of an empty
				// list. The themes are fetched a second time in the loop below.
				if( SanTrainingProvider.Instance.GetSequenceThemes( theSequenceName ).Count == 0 ) {
					theReference.AddAfterSelf( new XElement( XhtmlDocumentProvider.XhtmlNamespace + "p", new XElement( XhtmlDocumentProvider.XhtmlNamespace + "span", "keine" ) ) );
				} else {
					XElement aThemesList = new XElement( XhtmlDocumentProvider.XhtmlNamespace + "ul" );
					foreach( XElement aTheme in SanTrainingProvider.Instance.GetSequenceThemes( theSequenceName ) ) {
						// Each entry joins the parent's Id and Title with the theme's, so parent
						// "1"/"A" and theme "1.2"/"B" give "1 A - 1.2 B".
						aThemesList.Add(
							new XElement( XhtmlDocumentProvider.XhtmlNamespace + "li", 
								new XElement( XhtmlDocumentProvider.XhtmlNamespace + "span", 
									string.Format( "{0} {1} - {2} {3}"
										, aTheme.Parent.Attribute( "Id" ).Value
										, aTheme.Parent.Attribute( "Title" ).Value
										, aTheme.Attribute( "Id" ).Value
										, aTheme.Attribute( "Title" ).Value ) ) ) );
					}
					theReference.AddAfterSelf( aThemesList );
				}
				return true;
			} catch( Exception e ) {
				throw new GarbeLor( string.Format( "Transform theme reference of sequence '{0}' failed.", theSequenceName ), e );
			}
		}

		/// <summary>
		/// Transforms a XHTML file reference
		/// </summary>
		/// <param name="theReference"></param>
		/// <param name="theReferenceId"></param>
		/// <param name="theXhtmlFileName"></param>
		private bool? TransformXhtmlFileReference( XElement theReference, string theReferenceId, string theXhtmlFileName ) {
			// The relative folder is resolved against the current directory by FileInfo. Single
			// requires exactly one div whose class equals the reference id, such as
			// "LearningGoal"; zero or several matches throw, and the error is wrapped by the
			// caller.
			XElement aReferencedContent = XhtmlDocumentProvider.GetDocument( new System.IO.FileInfo( String.Format( "Data\\SanTraining\\Presentations\\{0}", theXhtmlFileName ) ).FullName )
				.Descendants( XhtmlDocumentProvider.XhtmlNamespace + "div" )
				.Where( aDiv => aDiv.Attribute( "class" ) != null && aDiv.Attribute( "class" ).Value == theReferenceId )
				.Single( );
			// The class marker is stripped so that the copied content is no longer tagged with its
			// reference id.
			aReferencedContent.Attribute( "class" ).Remove( );
			theReference.AddAfterSelf( aReferencedContent );
			return true;
		}

		private XElement GetPresentationsSectionTopicsXamlElement( XElement thePresentationsSectionTopicsData ) {
			// The transformer writes XAML text, which is parsed back into an element for callers.
			return XElement.Parse( DocumentTransformer.GetSanTrainingPresentationsSectionTopicsXamlStringWriter( thePresentationsSectionTopicsData ).ToString( ) );
		}

		private XElement GetTrainingSectionTopicsXamlElement( XElement theSequencesSectionTopicsData ) {
			return XElement.Parse( DocumentTransformer.GetSanTrainingTrainingSectionTopicsXamlStringWriter( theSequencesSectionTopicsData ).ToString( ) );
		}

		private string GetDocumentXamlString( XElement theTopic ) {
			// The topic must carry "SourceFileName" for the timetable data and "XsltFilePath" for
			// the stylesheet applied to it.
			return DocumentTransformer.GetXmlDataXamlStringWriter( SanTrainingProvider.Instance.GetTimeTable( theTopic.Attribute( "SourceFileName" ).Value ), theTopic.Attribute( "XsltFilePath" ).Value ).ToString( );
		}
	}
}
