/*
 * Renders one PNG donut clipart per distinct processing state found in the medical records and
 * registers each file under the Processings register. The states come from each emergency's
 * primary and secondary survey, with "ABCDE" and "-----" added when missing. Each state string is
 * turned into a XAML pictogram and converted to an image. A failure anywhere, including one
 * wrapped by FindProcessings, is caught in CreateTaskArtefacts, logged with all inner messages and
 * recorded in the shared Cancel flag, which Create returns inverted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;



namespace TorneNex.SymeLix
  {
  public class ProcessingClipartsCreator : ClipartCreator
    {
    public ProcessingClipartsCreator( DataCreationController theController )
      : base( theController )
      {
      }

    public bool Create()
      {
      ProtocolTaskStart( "Create Processing Cliparts" );
      CreateTaskArtefacts();
      ProtocolTaskStop( "Create Processing Cliparts" );

      return !Controller.WorkerEventArguments.Cancel;
      }

    private void CreateTaskArtefacts()
      {
      try
        {
        IList<string> aProcessings = FindProcessings();

        // The register is opened before the first file and closed after the last;
        // CreateClipartFile adds one entry per file in between.
        OpenRegister( "Processings" );
        ProtocolMajorAction( string.Format( "- create {0}'D processing donut clipart files based on {0}'D processings", aProcessings.Count.ToString() ) );
        foreach ( string aProcessing in aProcessings )
          {
          XElement aXamlData = GetProcessingXamlData( aProcessing );
          CreateClipartFile( aProcessing, aXamlData );
          }
        CloseRegister();
        }
      catch ( Exception e )
        {
        ProtocolNormalAction( string.Format( "- create processing cliparts files failed:{0}", ConcatenateExceptionMessages( e ) ) );
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private IList<string> FindProcessings()
      {
      try
        {
        IList<string> aProcessings = new List<string>();

        ProtocolMajorAction( string.Format( "- find processing data based on {0}'D medical records", MedicalRecordProvider.Instance.Emergencys.Count().ToString() ) );
        foreach ( XElement aEmergency in MedicalRecordProvider.Instance.Emergencys )
          {
          // Both surveys are queried with "Anweisung". Duplicates across emergencies are dropped,
          // so each state gets exactly one clipart.
          AddNotAlreadySetProcessing( aProcessings, ProcessingClipartsCreatorBasics.FindPrimarySurveyState( aEmergency, "Anweisung" ) );
          AddNotAlreadySetProcessing( aProcessings, ProcessingClipartsCreatorBasics.FindSecondarySurveyState( aEmergency, "Anweisung" ) );
          }

        AddMinMaxProcessing(aProcessings);
        // Sorted with the default string comparer, so files are created and registered in a stable
        // order.
        return aProcessings.OrderBy( aProcessing => aProcessing ).ToList();
        }
      catch ( Exception anException )
        {
        throw new GarbeLor( string.Format( "Find processing data based on medical records failed." ), anException );
        }
      }

    private void AddNotAlreadySetProcessing( IList<string> theProcessings, string theSurvey )
      {
      if ( !theProcessings.Contains( theSurvey ) )
        theProcessings.Add( theSurvey );
      }

    private void AddMinMaxProcessing(IList<string> theProcessings)
      {
      // Makes sure these two states get cliparts even when no medical record produces them.
      if (!theProcessings.Contains( "ABCDE" ))
        theProcessings.Add("ABCDE");
      if (!theProcessings.Contains( "-----" ))
        theProcessings.Add("-----");
      }

    private XElement GetProcessingXamlData( string theProcessing )
      {
      return AbcdeActionsDonutPictogram.CreateXamlTag( GetProcessingState( theProcessing ) );
      }

    private void CreateClipartFile( string theProcessing, XElement theXamlData )
      {
      string aClipartFilePath = CreateClipartFilePath( theProcessing );

      ProtocolNormalAction( string.Format( "- create clipart file '{0}'", aClipartFilePath ) );
      AddToRegister( string.Format( "Beurteilung {0}", theProcessing ), string.Format( "Processing::{0}", theProcessing ), Path.GetFileName( aClipartFilePath ) );

      new ImageFactory().ConvertXamlToImageByStaThread( theXamlData, new FileInfo(aClipartFilePath), null, null, null, ImageConverter.ImageFormats.Png );
      }

    private IList<string> GetProcessingState( string theProcessing )
      {
      return ProcessingClipartsCreatorBasics.ConvertSurveyState( theProcessing );
      }

    private string CreateClipartFilePath( string theProcessing )
      {
      // Resolved against the working directory. For example, state "ABCDE" gives a full path
      // ending in Sf-Images\Data\Cliparts\Images\Processing-ABCDE--100x100.png, two folders above
      // it.
      return Path.GetFullPath( string.Format( "..\\..\\Sf-Images\\Data\\Cliparts\\Images\\Processing-{0}--100x100.png", theProcessing ) );
      }
    }
  }
