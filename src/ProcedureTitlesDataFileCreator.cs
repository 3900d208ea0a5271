/*
 * Builds two procedure list XML files from the procedures data file, then copies one of them,
 * chosen by scope, over the procedures documents file. Each source Procedure element becomes an
 * item. Its State and illustration status come from its XHTML text file under
 * Data\Procedures\Text: spans holding "xx" mark unfilled text, and img elements with src "xx" mark
 * steps without a picture. The release list keeps only finished or incomplete items, relabelled
 * "released"; the development list keeps all of them. Every stage catches its own exceptions, logs
 * them with "failed" and sets the controller's shared Cancel flag, which later stages and Create
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;



namespace TorneNex.SymeLix
  {
  public class ProcedureTitlesDataFileCreator : ProductDataCreator
    {
    public ProcedureTitlesDataFileCreator( DataCreationController theController )
      : base( theController )
      {
      }

    /// <summary>
    /// Returns false whenever Cancel is set, whether by a failure in this task or earlier. The flag
    /// is shared controller state and is not reset here. theScope decides which list becomes the
    /// documents file; see SetProceduresDocuments.
    /// </summary>
    public bool Create( string theScope )
      {
      ProtocolTaskStart( "Create Procedure Titles Data File" );
      CreateTaskArtefacts( theScope );
      ProtocolTaskStop( "Create Procedure Titles Data File" );

      return !Controller.WorkerEventArguments.Cancel;
      }

    private void CreateTaskArtefacts( string theScope )
      {
      try
        {
        ProtocolMajorAction( "- list scope '" + theScope + "' is set" );
        CreateProcedureItemsDocuments();
        // Skipped once creating the lists failed, so a list file left from an earlier run is never
        // copied.
        if ( !Controller.WorkerEventArguments.Cancel )
          SetProceduresDocuments( theScope );
        
        // Marks the provider's cached procedure data as out of date, so its next use reads the
        // changed files again.
        ProcedureProvider.Instance.DataUpToDate = false;
        }
      catch ( Exception anException )
        {
        // Reached only by exceptions raised outside the inner methods' own catches, such as from
        // the scope log call or the provider flag.
        ProtocolNormalAction( "- create procedure titles data files failed (" + anException.Message + ")" );
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private void CreateProcedureItemsDocuments()
      {
      try
        {
        // A load failure, such as a missing or malformed file, cancels before either list is
        // built, so neither list file is written in this run.
        XElement proceduresData = XElement.Load( ProcedureProvider.ProceduresDataFilePath );

        // Both lists are built even if the release list fails, because each method catches its own
        // errors; Cancel set by either failure then blocks the copy step.
        CreateReleaseProcedureItemsDocument( proceduresData );
        CreateDevelopementProcedureItemsDocument( proceduresData );
        }
      catch ( Exception anException )
        {
        ProtocolNormalAction( "- create procedure titles data files failed (" + anException.Message + ")" );
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private void CreateReleaseProcedureItemsDocument( XElement theProceduresData )
      {
      XDocument aProcedureItemsDocument = null;

      try
        {
        aProcedureItemsDocument = new XDocument( new XDeclaration( "1.0", "utf-8", null ) );
        // The Version attribute is the current local date, so every rebuild on the same day gets
        // the same Version.
        aProcedureItemsDocument.Add( new XElement( "Procedures", new XAttribute( "Version", DateTime.Now.ToString( "yyyy-MM-dd" ) ) ) );

        foreach ( XElement aProcedure in theProceduresData.Elements( "Procedure" ) )
          {
          XElement aProcedureItem = GetProcedureItemsDocumentItem( aProcedure );
          // Only items whose computed state is finished or incomplete enter the release list;
          // created, ready and in work items are logged as skipped.
          if ( ( aProcedureItem.Attribute( "State" ).Value == "finished" ) || ( aProcedureItem.Attribute( "State" ).Value == "incomplete" ) )
            {
            // After this rewrite the release list no longer tells finished items apart from
            // incomplete ones.
            aProcedureItem.Attribute( "State" ).Value = "released";

            ProtocolNormalAction( "- add procedure item '" + GetProcedureItemsDocumentItemDisplayTitle( aProcedure ) + "' to procedure with state 'release'" );
            aProcedureItemsDocument.Root.Add( aProcedureItem );
            }
          else
            {
            ProtocolNormalAction( "- skip procedure item '" + GetProcedureItemsDocumentItemDisplayTitle( aProcedure ) + "' with state '" + aProcedureItem.Attribute( "State" ).Value + "'"  );
            }
          }

        aProcedureItemsDocument.Save( ProcedureProvider.ProceduresReleaseDataFilePath );

        // Descendants("Procedure") counts just the items, since the root element is named
        // Procedures.
        ProtocolMajorAction( "- release procedure items document '" + ProcedureProvider.ProceduresReleaseDataFilePath + "' created (" + aProcedureItemsDocument.Descendants( "Procedure" ).Count().ToString() + "'D procedure items)");
        }
      catch ( Exception anException )
        {
        // An exception from any single item, such as a Procedure without Title, abandons the whole
        // list, and no file is written if Save was not reached.
        ProtocolNormalAction( "- create release procedure items document '" + ProcedureProvider.ProceduresReleaseDataFilePath + "' failed: (" + anException.Message + ")" );
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private void CreateDevelopementProcedureItemsDocument( XElement theProceduresData )
      {
      XDocument aProcedureItemsDocument = null;

      try
        {
        aProcedureItemsDocument = new XDocument( new XDeclaration( "1.0", "utf-8", null ) );
        aProcedureItemsDocument.Add( new XElement( "Procedures", new XAttribute( "Version", DateTime.Now.ToString( "yyyy-MM-dd" ) ) ) );

        // Unlike the release list, every item is kept here with its computed state unchanged.
        foreach ( XElement aProcedure in theProceduresData.Elements( "Procedure" ) )
          {
          XElement aProcedureItem = GetProcedureItemsDocumentItem( aProcedure );

          ProtocolNormalAction( "- add procedure item '" + GetProcedureItemsDocumentItemDisplayTitle( aProcedure ) + "' with state '" + aProcedureItem.Attribute( "State" ).Value + "'" );
          aProcedureItemsDocument.Root.Add( aProcedureItem );
          }

        aProcedureItemsDocument.Save( ProcedureProvider.ProceduresDevelopementDataFilePath );

        ProtocolMajorAction( "- developement procedure items document '" + ProcedureProvider.ProceduresDevelopementDataFilePath + "' created (" + aProcedureItemsDocument.Descendants( "Procedure" ).Count().ToString() + "'D procedure items)" );
        }
      catch ( Exception anException )
        {
        ProtocolNormalAction( "- create developement procedure items document '" + ProcedureProvider.ProceduresDevelopementDataFilePath + "' failed: (" + anException.Message + ")" );
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private void SetProceduresDocuments( string theScope )
      {
      string aProcedureItemsSourceDocumentFileName = null;

      try
        {
        // Matching is exact and case-sensitive. Any other scope leaves the source path null, so
        // File.Copy throws and the catch below logs the failure and cancels.
        if ( theScope == "Developement" )
          aProcedureItemsSourceDocumentFileName = ProcedureProvider.ProceduresDevelopementDataFilePath;
        if ( theScope == "Release" )
          aProcedureItemsSourceDocumentFileName = ProcedureProvider.ProceduresReleaseDataFilePath;

        // Overwrites the documents file. This step runs only when nothing cancelled, so the source
        // is a list this run just wrote.
        File.Copy( aProcedureItemsSourceDocumentFileName, ProcedureProvider.ProceduresDocumentsDataFilePath, true );

        ProtocolMajorAction( "- set procedures document by copy '" + aProcedureItemsSourceDocumentFileName + "' to '" + ProcedureProvider.ProceduresDocumentsDataFilePath + "'" );
        }
      catch ( Exception anException )
        {
        ProtocolNormalAction( "- set procedures document by copy '" + aProcedureItemsSourceDocumentFileName + "' to '" + ProcedureProvider.ProceduresDocumentsDataFilePath + "' failed (" + anException.Message + ")" );
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    /// <summary>
    /// Builds one list item from a source Procedure. Title is copied as is and is required: without
    /// it this copy and the display title both throw, which abandons the calling list. SortId falls
    /// back to the Title value and Category to a placeholder text. File is copied only when
    /// present. State, illustration status and help text each inspect the procedure's XHTML file on
    /// their own.
    /// </summary>
    private XElement GetProcedureItemsDocumentItem( XElement theProcedure )
      {
      XElement aProcedureItem = new XElement( "Procedure" );
      aProcedureItem.Add( new XAttribute( theProcedure.Attribute( "Title" ) ) );
      aProcedureItem.Add( new XAttribute( "DisplayTitle", GetProcedureItemsDocumentItemDisplayTitle( theProcedure ) ) );
      aProcedureItem.Add( new XAttribute( "SortId", theProcedure.Attribute( "SortId" ) != null ? theProcedure.Attribute( "SortId" ).Value : aProcedureItem.Attribute( "Title" ).Value ) );
      aProcedureItem.Add( new XAttribute( "Category", theProcedure.Attribute( "Category" ) != null ? theProcedure.Attribute( "Category" ).Value : "<procedure attribute Category missing>" ) );
      aProcedureItem.Add( new XAttribute( "State", GetProcedureItemsDocumentItemState( theProcedure ) ) );
      aProcedureItem.Add( new XAttribute( "IllustrationStatus", GetProcedureItemsDocumentItemIllustrationStatus( theProcedure ) ) );
      aProcedureItem.Add( new XAttribute( "IllustrationStatusHelpText", GetProcedureItemsDocumentItemIllustrationStatusHelpText( theProcedure ) ) );
      if ( theProcedure.Attribute( "File" ) != null )
        aProcedureItem.Add( new XAttribute( "File", theProcedure.Attribute( "File" ).Value ) );
      return aProcedureItem;
      }

    private string GetProcedureItemsDocumentItemDisplayTitle( XElement theProcedure )
      {
      // Example: Title "X" with SortId "010200" gives "Praxisanleitung:     X" with five spaces
      // after the colon. SortId "01000000", or no SortId, keeps the single space.
      string aDisplayTitle = "Praxisanleitung: " + theProcedure.Attribute( "Title" ).Value;
      if ( ( theProcedure.Attribute( "SortId" ) != null ) && !theProcedure.Attribute( "SortId" ).Value.EndsWith( "000000" ) )
        return aDisplayTitle.Replace( "Praxisanleitung: ", "Praxisanleitung:     " );
      else
        return aDisplayTitle; 
      }

    /// <summary>
    /// Checked in order: no File attribute gives created, and a File naming a missing file gives
    /// ready. Otherwise the XHTML spans decide between in work, incomplete and finished. The path
    /// is relative to the working directory.
    /// </summary>
    private string GetProcedureItemsDocumentItemState( XElement theProcedure )
      {
      if ( !IsProcedureFileSpecified( theProcedure ) )
        return "created";
      else if ( !IsProcedureFileCreated( theProcedure ) )
        return "ready";
      else
        {
        XElement aProcedure = XhtmlDocumentProvider.GetDocument( "Data\\Procedures\\Text\\" + theProcedure.Attribute( "File" ).Value + ".xhtml" );
        // Example with 10 spans: 3 holding "xx" gives in work, 2 gives incomplete and none gives
        // finished. A file with no spans at all stays in work.
        if ( !IsProcedureFileWritten( aProcedure ) )
          return "in work";
        else if ( !IsProcedureFileFinished( aProcedure ) )
          return "incomplete";
        else
          return "finished";
        }
      }

    /// <summary>
    /// NotDefinable covers both a missing File attribute and a missing file; only an existing file
    /// is loaded and passed to GetIllustrationStatus.
    /// </summary>
    private string GetProcedureItemsDocumentItemIllustrationStatus( XElement theProcedure )
      {
      if ( !IsProcedureFileSpecified( theProcedure ) )
        return "NotDefinable";
      else if ( !IsProcedureFileCreated( theProcedure ) )
        return "NotDefinable";
      else
        {
        XElement aProcedure = XhtmlDocumentProvider.LoadDocument( "Data\\Procedures\\Text\\" + theProcedure.Attribute( "File" ).Value + ".xhtml" );
        return GetIllustrationStatus( aProcedure );
        }
      }

    /// <summary>
    /// Mirrors GetProcedureItemsDocumentItemIllustrationStatus case by case, returning German help
    /// text for the same conditions.
    /// </summary>
    private string GetProcedureItemsDocumentItemIllustrationStatusHelpText( XElement theProcedure )
      {
      if ( !IsProcedureFileSpecified( theProcedure ) )
        return "Dateiname für Praxisanleitung ist nicht definiert.";
      else if ( !IsProcedureFileCreated( theProcedure ) )
        return "Datei '" + GetProcedureFileName( theProcedure ) + "' für Praxisanleitung existiert nicht.";
      else
        {
        XElement aProcedure = XhtmlDocumentProvider.LoadDocument( "Data\\Procedures\\Text\\" + theProcedure.Attribute( "File" ).Value + ".xhtml" );
        return GetIllustrationStatusHelpTextString( aProcedure );
        }
      }

    private bool IsProcedureFileFinished( XElement theProcedure )
      {
      // True when no XHTML span has the exact text "xx"; a span whose text merely contains "xx"
      // does not count.
      return ( ( theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}span" ).Where( aSpan => aSpan.Value == "xx" ).Count() == 0 ) ? true : false );
      }

    private bool IsProcedureFileWritten( XElement theProcedure )
      {
      int aNumberOfAllSubstitutions = theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}span" ).Count();
      int aNumberOfUnusedSubstitutions = theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}span" ).Where( aSpan => aSpan.Value == "xx" ).Count();
      int aNumberOfUsedSubstitutions = ( aNumberOfAllSubstitutions - aNumberOfUnusedSubstitutions );

      // A file counts as written when at least one span has been filled in and no more than two
      // still hold "xx".
      if ( aNumberOfUsedSubstitutions == 0 )
        return false;
      else if ( aNumberOfUnusedSubstitutions > 2 )
        return false;
      else
        return true;
      }

    private bool IsProcedureFileCreated( XElement theProcedure )
      {
      // Checks only that the file exists, relative to the working directory; its content is not
      // read here.
      return new FileInfo( "Data\\Procedures\\Text\\" + GetProcedureFileName( theProcedure ) ).Exists;
      }

    private string GetProcedureFileName( XElement theProcedure )
      {
      // Throws if File is absent, which is why callers test IsProcedureFileSpecified first.
      return theProcedure.Attribute( "File" ).Value + ".xhtml";
      }

    private bool IsProcedureFileSpecified( XElement theProcedure )
      {
      if ( theProcedure.Attribute( "File" ) != null )
        return true;
      else
        return false;
      }

    /// <summary>
    /// Only XHTML tables whose class attribute is exactly Sequence or TwoAidmanSequence count, so a
    /// class attribute listing several classes is not matched.
    /// </summary>
    private string GetIllustrationStatus( XElement theProcedure )
      {
      List<XElement> aSequenceTables = theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}table" ).Where( aTable => ( aTable.Attribute( "class" ) != null ) && ( ( aTable.Attribute( "class" ).Value == "Sequence" ) ||
                                                                                                                                                                ( aTable.Attribute( "class" ).Value == "TwoAidmanSequence" ) ) ).ToList<XElement>();

      // Order matters. IsIllustrationStatusOmitted returns true for an empty list, so
      // NotApplicable must be tested first. When every table is marked omitted, that wins over any
      // not-ready mark.
      if ( IsIllustrationStatusNotApplicable( aSequenceTables ) )
        return "NotApplicable";
      else if ( IsIllustrationStatusOmitted( aSequenceTables ) )
        return "Omitted";
      else if ( IsIllustrationStatusNotReady( aSequenceTables ) )
        return "NotReady";
      else
        {
        // Example with 7 steps: 7 / 2 is 3 in integer division, so 1 or 2 pictures give
        // LessStepImages, 3 to 6 give NotAllStepImages and 7 give AllStepImages. Tables without
        // any img give 0 pictures and so NoStepImages.
        IllustrationStatusParameters anIllustrationStatusParameters = GetIllustrationStatusParameters( aSequenceTables );
        if ( anIllustrationStatusParameters.NumberOfIllustrationStepImages == 0 )
          return "NoStepImages";
        else if ( anIllustrationStatusParameters.NumberOfIllustrationStepImages == anIllustrationStatusParameters.NumberOfIllustrationSteps )
          return "AllStepImages";
        else if ( anIllustrationStatusParameters.NumberOfIllustrationStepImages < ( anIllustrationStatusParameters.NumberOfIllustrationSteps / 2 ) )
          return "LessStepImages";
        else if ( anIllustrationStatusParameters.NumberOfIllustrationStepImages >= (anIllustrationStatusParameters.NumberOfIllustrationSteps /2 ) )
          return "NotAllStepImages";
        else
          throw new ArgumentOutOfRangeException( "Determine illustration status from procedure '" + theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}title" ).Single().Value + "' failed." );
        }
      }

    private string GetIllustrationStatusHelpTextString( XElement theProcedure )
      {
      List<XElement> aSequenceTables = theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}table" ).Where( aTable => ( aTable.Attribute( "class" ) != null ) && ( ( aTable.Attribute( "class" ).Value == "Sequence" ) ||
                                                                                                                                                                ( aTable.Attribute( "class" ).Value == "TwoAidmanSequence" ) ) ).ToList<XElement>();

      if ( IsIllustrationStatusNotApplicable( aSequenceTables ) )
        return "Die Praxisanleitung enthält keine Schritt by Schritt Sequenz.";
      else if ( IsIllustrationStatusOmitted( aSequenceTables ) )
        return "Der Illustration Status der Schritt by Schritt Sequenz der Praxisanleitung ist mit 'überspringen' (omitted) gekennzeichnet.";
      else
        {
        // The counts are computed before the not-ready check because that message reports them
        // too; the order of the remaining checks matches GetIllustrationStatus.
        IllustrationStatusParameters anIllustrationStatusParameters = GetIllustrationStatusParameters( aSequenceTables );
        if ( IsIllustrationStatusNotReady( aSequenceTables ) )
          return "Der Illustration Status der Schritt by Schritt Sequenz der Praxisanleitung ist mit 'in Arbeit' (not-ready) gekennzeichnet. " + anIllustrationStatusParameters.NumberOfIllustrationStepImages.ToString() + "'D der " + anIllustrationStatusParameters.NumberOfIllustrationSteps.ToString() + "'D Schritte bereits sind bebildert.";
        else if ( anIllustrationStatusParameters.NumberOfIllustrationStepImages == 0 )
          return "Keiner der " + anIllustrationStatusParameters.NumberOfIllustrationSteps.ToString() + "'D Schritte der Schritt by Schritt Sequenz der Praxisanleitung ist bebildert.";
        else if ( anIllustrationStatusParameters.NumberOfIllustrationSteps == anIllustrationStatusParameters.NumberOfIllustrationStepImages )
          return "Alle " + anIllustrationStatusParameters.NumberOfIllustrationSteps.ToString() + "'D Schritte der Schritt by Schritt Sequenz der Praxisanleitung sind bebildert.";
        else if ( anIllustrationStatusParameters.NumberOfIllustrationSteps > anIllustrationStatusParameters.NumberOfIllustrationStepImages )
          return anIllustrationStatusParameters.NumberOfIllustrationStepImages.ToString() + "'D der " + anIllustrationStatusParameters.NumberOfIllustrationSteps.ToString() + "'D Schritte der Schritt by Schritt Sequenz der Praxisanleitung sind bebildert.";
        else
          throw new ArgumentOutOfRangeException( "Determine illustration status help text string from procedure '" + theProcedure.Descendants( "{http://www.w3.org/1999/xhtml}title" ).Single().Value + "' failed." );
        }
      }

    private bool IsIllustrationStatusNotApplicable( IList<XElement> theSequenceTables )
      {
      // True when the XHTML contains no sequence table.
      return ( ( theSequenceTables.Count == 0 ) ? true : false );
      }

    private bool IsIllustrationStatusOmitted( IList<XElement> theSequenceTables )
      {
      // Returns true only if every table carries data-illustrationstatus "omitted"; the first
      // table without that mark ends the check. An empty list yields true.
      foreach ( XElement aTable in theSequenceTables )
        {
        if ( ( aTable.Attribute( "data-illustrationstatus" ) == null ) ||
              ( aTable.Attribute( "data-illustrationstatus" ).Value != "omitted" ) )
          return false;
        }

      return true;
      }

    private bool IsIllustrationStatusNotReady( IList<XElement> theSequenceTables )
      {
      // A single table marked "not-ready" is enough.
      foreach ( XElement aTable in theSequenceTables )
        {
        if ( ( aTable.Attribute( "data-illustrationstatus" ) != null ) &&
              ( aTable.Attribute( "data-illustrationstatus" ).Value == "not-ready" ) )
          return true;
        }

      return false;
      }

    private IllustrationStatusParameters GetIllustrationStatusParameters( IList<XElement> theSequenceTables )
      {
      IllustrationStatusParameters anIllustrationStatusParameters = new IllustrationStatusParameters() { NumberOfIllustrationSteps = 0, NumberOfIllustrationStepImages = 0 };

      foreach ( XElement aTable in theSequenceTables )
        {
        // Every img inside a sequence table counts as a step, and every img whose src is not
        // exactly "xx" as a pictured step. Each img needs a src attribute; reading a missing one
        // throws, and the list being built is abandoned.
        anIllustrationStatusParameters.NumberOfIllustrationSteps += aTable.Descendants( "{http://www.w3.org/1999/xhtml}img" ).Count();
        anIllustrationStatusParameters.NumberOfIllustrationStepImages += aTable.Descendants( "{http://www.w3.org/1999/xhtml}img" ).Where( aImg => aImg.Attribute( "src" ).Value != "xx" ).Count();
        }

      return anIllustrationStatusParameters;
      }

    /// <summary>
    /// Holds the two totals. Pictured steps never exceed steps, because both are counted over the
    /// same img elements.
    /// </summary>
    private struct IllustrationStatusParameters
      {
      public int NumberOfIllustrationSteps;
      public int NumberOfIllustrationStepImages;
      }
    }
  }
