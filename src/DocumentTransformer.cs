/*
 * Turns XML elements into XAML text. Each method serializes the element, pairs it with a
 * stylesheet under the Data\Xslt folder of PathProvider.Instance.ApplicationRootDirectoryPath, and
 * passes both, with a new StringWriter, to DocumentTransformerFactory.TransformToWriter, then
 * returns its result. Every method is static and the class has no fields, so calls need no set-up
 * order and share no state. The first six methods wrap any failure in GarbeLor and the rest let
 * exceptions through. One method takes the stylesheet path from the caller, and another rewrites
 * image paths in the text before transforming.
 */
using System;
using System.IO;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
  /// <summary>
  /// Provides methods to transform XML documents into XAML format
  /// using the appropriate stylesheet, managed by PathProvider.
  /// </summary>
  public class DocumentTransformer 
  {
    /// <summary>
    /// The study element is turned into text with XElement.ToString, which writes no XML
    /// declaration, and is read back through a StringReader so the factory gets text input.
    /// </summary>
    public static StringWriter GetStudyXamlStringWriter(XElement theStudyData)
    {
      try
      {
        // The stylesheet path is made by joining strings with a backslash, so it is a
        // Windows-style path under the application root.
        return DocumentTransformerFactory.TransformToWriter(
               new StringReader(theStudyData.ToString()),
               PathProvider.Instance.ApplicationRootDirectoryPath +
               "\\Data\\Xslt\\ScreenplayStudy-Xaml.xslt",
               null,
               new StringWriter());
      }
      catch (Exception eExc)
      {
        // A null element fails at ToString inside the try, so it too reaches the caller as
        // GarbeLor with this message; the caught exception is passed as the second argument.
        throw new GarbeLor("Transform study document failed.", eExc);
      }
    }

    /// <summary>
    /// Same steps as the study method. Only the stylesheet file and the failure message differ, so
    /// a change to the shared steps must be made in every method by hand.
    /// </summary>
    public static StringWriter GetTrainingXamlStringWriter(XElement theTrainingData)
    {
      try
      {
        return DocumentTransformerFactory.TransformToWriter(
               new StringReader(theTrainingData.ToString()),
               PathProvider.Instance.ApplicationRootDirectoryPath +
               "\\Data\\Xslt\\ScreenplayTraining-Xaml.xslt",
               null,
               new StringWriter());
      }
      catch (Exception eExc)
      {
        // All wrapped methods throw the same GarbeLor type, so this message text is what tells a
        // caller that the training transform failed.
        throw new GarbeLor("Transform training document failed.", eExc);
      }
    }

    /// <summary>
    /// Creates a writer containing the transformed XAML document for the exercise only.
    /// </summary>
    public static StringWriter GetExerciseXamlStringWriter(XElement theExerciseData)
    {
      // A missing stylesheet file or a failing transform raised inside this try is reported as
      // GarbeLor, not as the original exception type.
      try
      {
        // The exercise stylesheet is read on every call, so a change to the file on disk takes
        // effect on the next call.
        return DocumentTransformerFactory.TransformToWriter(
               new StringReader(theExerciseData.ToString()),
               PathProvider.Instance.ApplicationRootDirectoryPath +
               "\\Data\\Xslt\\ScreenplayExercise-Xaml.xslt",
               null,
               new StringWriter());
      }
      catch (Exception eExc)
      {
        throw new GarbeLor("Transform exercise document failed.", eExc);
      }
    }
    
    /// <summary>
    /// The call sheets element goes through the same serialize, read and transform steps as the
    /// study element, using its own stylesheet.
    /// </summary>
    public static StringWriter GetCallSheetsXamlStringWriter(XElement theCallSheetsData)
    {
      try
      {
        return DocumentTransformerFactory.TransformToWriter(
               new StringReader(theCallSheetsData.ToString()),
               PathProvider.Instance.ApplicationRootDirectoryPath +
               "\\Data\\Xslt\\ScreenplayCallSheets-Xaml.xslt",
               null,
               new StringWriter());
      }
      catch (Exception eExc)
      {
        throw new GarbeLor("Transform call sheets document failed.", eExc);
      }
    }

    /// <summary>
    /// The stylesheet named here, ScreenplayProcessings-Xaml.xslt, is the exact file name that must
    /// exist under Data\Xslt.
    /// </summary>
    public static StringWriter GetProcessingXamlStringWriter(XElement theProcessingData)
    {
      try
      {
        return DocumentTransformerFactory.TransformToWriter(
               new StringReader(theProcessingData.ToString()),
               PathProvider.Instance.ApplicationRootDirectoryPath +
               "\\Data\\Xslt\\ScreenplayProcessings-Xaml.xslt",
               null,
               new StringWriter());
      }
      catch (Exception eExc)
      {
        // The message names only the kind of document. The element's content is not included.
        throw new GarbeLor("Transform processing document failed.", eExc);
      }
    }

    /// <summary>Creates a writer containing the transformed XAML
    /// document according to the given identifier.</summary>
    public static StringWriter GetPresentationXamlStringWriter(
      string                thePresentationIdentifier,
      XElement          thePracticeData)
    {
      // The try also covers the whole identifier chain, so a bad identifier and a failing
      // transform both end in the same catch.
      try
      {
        // Identifiers are compared ordinally and case-sensitively against fixed German labels. Any
        // other value, including null, reaches the final else and throws
        // ArgumentOutOfRangeException. The catch below turns that into a GarbeLor that
        // names the identifier. Adding a presentation kind needs both a new branch here and a
        // matching stylesheet file.
        if (thePresentationIdentifier == "Deckblatt")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationCover-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Meldung")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationAnnoucement-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Situation")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationScene-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Befund")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationResults-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Maßnahmen")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationTreatment-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Anmerkungen")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationSupplements-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Mimen")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationActors-Xaml.xslt",
                null,
                new StringWriter());
        else if (thePresentationIdentifier == "Material")
          return DocumentTransformerFactory.TransformToWriter(
                new StringReader(thePracticeData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Xslt\\PresentationEquipment-Xaml.xslt",
                null,
                new StringWriter());        
        else
          throw new ArgumentOutOfRangeException();
      }
      catch (Exception eExc)
      {
        // The identifier is joined into the message as given. For "Foo" the message is "Transform
        // presentation document identified by 'Foo' failed.", and a null identifier joins as
        // nothing, giving "identified by '' failed."
        throw new GarbeLor("Transform presentation document identified by '" +
                                      thePresentationIdentifier + "' failed.", eExc);
      } 
    }

    /// <summary>
    /// Creates a writer containing the transformed XAML document for
    /// the topics part of the presentations section of the training document.
    /// </summary>
    public static StringWriter GetSanTrainingPresentationsSectionTopicsXamlStringWriter(
      XElement                thePresentationsSectionTopicsData)
    {
      // Unlike the study, training, exercise, call sheet, processing and presentation methods,
      // this method and all those below it have no try/catch. Failures from a null element, a
      // missing stylesheet or a failing transform reach the caller as raw exceptions rather than
      // as GarbeLor.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(thePresentationsSectionTopicsData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\SanTrainingPresentationsSectionTopics-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// The stylesheet is joined to the application root and used without checking first that the
    /// file exists.
    /// </summary>
    public static StringWriter GetSanTrainingTrainingSectionTopicsXamlStringWriter(
      XElement                theSequencesSectionTopicsData)
    {
      // Any exception from ToString, the path lookup or the factory goes straight to the caller.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theSequencesSectionTopicsData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\SanTrainingTrainingSectionTopics-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// Creates a writer containing the transformed XAML document for
    /// the self study questionnaire.
    /// </summary>  
    public static StringWriter GetExaminationSelfStudyQuestionnaireXamlStringWriter(
      XElement                 theSelfStudyQuestionnaireData)
    {
      // The self study questionnaire element is serialized whole, so the stylesheet sees it as the
      // root of the input document.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theSelfStudyQuestionnaireData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ExaminationSelfStudyQuestionnaire-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// The skill questionnaire uses its own stylesheet, separate from the self study one, even
    /// though both are examination questionnaires.
    /// </summary>
    public static StringWriter GetExaminationSkillQuestionnaireXamlStringWriter(
      XElement                 theSkillQuestionnaireData)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theSkillQuestionnaireData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ExaminationSkillQuestionnaire-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// A single test item is transformed on its own, and its stylesheet is separate from the test
    /// script stylesheets below.
    /// </summary>
    public static StringWriter GetExaminationTestItemXamlStringWriter(
      XElement                 theTestItemData)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theTestItemData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ExaminationTestItem-Xaml.xslt",
             null,
             new StringWriter());
    }


    /// <summary>
    /// The location element is serialized, read back and transformed with Location-Xaml.xslt.
    /// </summary>
    public static StringWriter GetLocationXamlStringWriter(XElement theLocationData)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theLocationData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\Location-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// The stress factor element follows the same steps with StressFactor-Xaml.xslt.
    /// </summary>
    public static StringWriter GetStressFactorXamlStringWriter(XElement theStressFactorData)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theStressFactorData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\StressFactor-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// The stylesheet path is used exactly as given and is not joined to the application root. This
    /// is the only method that lets the caller choose the stylesheet.
    /// </summary>
    public static StringWriter GetXmlDataXamlStringWriter(XElement theXmlData, string theXsltFilePath)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theXmlData.ToString()),
             theXsltFilePath,
             null,
             new StringWriter());
    }

    /// <summary>
    /// The findings element is the input document for StudyQuery-Xaml.xslt.
    /// </summary>
    public static StringWriter GetStudyQueryXamlStringWriter(XElement theFindings)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theFindings.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\StudyQuery-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// Apart from the fixed stylesheet, this method also reads
    /// PathProvider.Instance.ImagesRootDirectoryPath so image references can point at the images
    /// root.
    /// </summary>
    public static StringWriter GetXhtmlDocumentXamlStringWriter(XElement theXhtmlData)
    {
      // Every exact, case-sensitive match of the relative images path is replaced in the
      // serialized text. For example, ..\..\..\..\..\Sf-Images\a.png becomes the images root
      // followed by \a.png. Paths written with forward slashes or other depths are left as they
      // are.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theXhtmlData.ToString().Replace("..\\..\\..\\..\\..\\Sf-Images",
                                                              PathProvider.Instance.ImagesRootDirectoryPath)),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\XhtmlDocument-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// The sequence description element is transformed with SequenceDescription-Xaml.xslt.
    /// </summary>
    public static StringWriter GetSequenceDescriptionXamlStringWriter(
      XElement                theSequenceDescription)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theSequenceDescription.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\SequenceDescription-Xaml.xslt",
             null,
             new StringWriter());
    }
    
    /// <summary>
    /// Text identifier descriptions have their own stylesheet, separate from image identifier
    /// descriptions.
    /// </summary>
    public static StringWriter GetTextIdentifierDescriptionXamlStringWriter(
      XElement                theTextIdentifierDescription)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theTextIdentifierDescription.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\TextIdentifierDescription-Xaml.xslt",
             null,
             new StringWriter());
    }
    
    /// <summary>
    /// The image identifier description is serialized without any path rewriting, unlike the XHTML
    /// method.
    /// </summary>
    public static StringWriter GetImageIdentifierDescriptionXamlStringWriter(
      XElement                theImageIdentifierDescription)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theImageIdentifierDescription.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ImageIdentifierDescription-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// A failing error report transform reaches the caller as the raw exception and is not wrapped.
    /// </summary>
    public static StringWriter GetErrorReportXamlStringWriter(XElement theErrorReportData)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theErrorReportData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ErrorReport-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// The status report element is transformed with StatusReport-Xaml.xslt, with no exception
    /// handling.
    /// </summary>
    public static StringWriter GetStatusReportXamlStringWriter(
      XElement                theStatusReportData)
    {
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theStatusReportData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\StatusReport-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// Creates a writer containing the transformed XAML document from
    /// the given data of the test script.
    /// </summary>
    public static StringWriter GetTestScriptQuestionsXamlStringWriter(XElement theTestScriptData)
    {
      // The questions, answers and trainer methods take the same test script element. Only the
      // stylesheet differs, so the three outputs come from the same data.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theTestScriptData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ExaminationTestScriptQuestions-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// Creates a writer containing the transformed XAML document from
    /// the given data of the test script.
    /// </summary>
    public static StringWriter GetTestScriptAnswersXamlStringWriter(XElement theTestScriptData)
    {
      // This method uses the answers stylesheet on the same test script data as the questions
      // method.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theTestScriptData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ExaminationTestScriptAnswers-Xaml.xslt",
             null,
             new StringWriter());
    }

    /// <summary>
    /// Creates a writer containing the transformed XAML document from
    /// the given data of the test script.
    /// </summary>
    public static StringWriter GetTestScriptTrainerXamlStringWriter(XElement theTestScriptData)
    {
      // This method uses the trainer stylesheet. It is the third of the three stylesheets applied
      // to a test script.
      return DocumentTransformerFactory.TransformToWriter(
             new StringReader(theTestScriptData.ToString()),
             PathProvider.Instance.ApplicationRootDirectoryPath +
             "\\Data\\Xslt\\ExaminationTestScriptTrainer-Xaml.xslt",
             null,
             new StringWriter());
    }
  }
}
