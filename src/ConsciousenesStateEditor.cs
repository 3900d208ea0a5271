/*
 * Builds pick lists for field editors over an emergency record XML document, one editor class per
 * field, each bound to a TextBlock passed to its constructor. Each constructor sets Title before
 * calling InitializeEditor. StartEditor then counts how often the field occurs in
 * MedicalRecordProvider.Instance.Emergencys and stores that in NumberOfSourceItems. Select-list
 * editors take their Source from a fixed list supplied by EmergencyEnumerationListProvider.
 * Edit-list editors build Source from the distinct values already present in the records, sorted
 * as text. Every StartEditor assigns both counts and Source before its final SetEditor call.
 */
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    // CLASS ========================================================================================

    internal class ConsciousnessStateEditor : SingleItemSelectListEditor
    {

        #region Constructor

        /// <summary>
        /// Title is set before InitializeEditor is handed the target, the same order every
        /// constructor in this file follows, so the caption is already in place when initialization
        /// runs.
        /// </summary>
        public ConsciousnessStateEditor(TextBlock theTarget)
        {
            Title = "Bewusstsein - Lage";
            InitializeEditor(theTarget);
        }

        #endregion

        /// <summary>
        /// Rebuilds the counters and Source from the current data each time it runs. SetEditor
        /// comes last because both counts and Source must already be assigned when it is called.
        /// </summary>
        public override void StartEditor()
        {                      
            // Descendants finds every Bewusstsein element at any depth, and Element returns only
            // the first Lage child of each one. A Bewusstsein with two Lage children is therefore
            // counted once, and an empty Lage still passes because only its presence is tested.
            var _items = from Consciousness in MedicalRecordProvider.Instance.Emergencys.Descendants("Bewusstsein")
                         where Consciousness.Element("Lage") != null
                         select Consciousness.Element("Lage");

            // Count runs the deferred query over the whole document. The result is only a usage
            // count: the choices offered come from the provider below and do not depend on which
            // values the records hold.
            this.NumberOfSourceItems = _items.Count();

            var _enumerations = EmergencyEnumerationListProvider.Instance.GetConsciousnessStateIdEnumerations();

            this.NumberOfSourceEnumerations = _enumerations.Count();

            // ToArray copies the provider's sequence into a new array, so the membership and order
            // of Source stay fixed even if the provider's list changes later.
            this.Source = _enumerations.ToArray();

            SetEditor();
        }
    }
    
    // CLASS ========================================================================================

    internal class ConsciousnessPainEditor : SingleItemSelectListEditor
    {

        #region Constructor

        public ConsciousnessPainEditor(TextBlock theTarget)
        {
            Title = "Bewusstsein - Schmerzen";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {             
            // As in the Lage query, an empty Schmerzen element is counted because no Trim test is
            // applied here, unlike the Temperatur query further down.
            var _items = from Consciousness in MedicalRecordProvider.Instance.Emergencys.Descendants("Bewusstsein")
                         where Consciousness.Element("Schmerzen") != null
                         select Consciousness.Element("Schmerzen");

            this.NumberOfSourceItems = _items.Count();            

            // The offered values come from the provider's pain list. Records whose Schmerzen value
            // is not in that list still add to NumberOfSourceItems.
            var _enumerations = EmergencyEnumerationListProvider.Instance.GetConsciousnessPainIdEnumerations();

            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class ConsciousnessPupillaEditor : SingleItemEditListEditor
    {

        #region Constructor

        public ConsciousnessPupillaEditor(TextBlock theTarget)
        {
            Title = "Bewusstsein - Pupillen";
            InitializeEditor(theTarget);
        }

        #endregion

        /// <summary>
        /// Unlike the select-list editors, the choices here are the values already recorded. A
        /// document without any Pupillen element yields both counts at zero and an empty Source
        /// array.
        /// </summary>
        public override void StartEditor()
        {         
            var _items = from Consciousness in MedicalRecordProvider.Instance.Emergencys.Descendants("Bewusstsein")
                         where Consciousness.Element("Pupillen") != null
                         select Consciousness.Element("Pupillen");

            this.NumberOfSourceItems = _items.Count();

            // This query only passes the elements through unchanged. It is still deferred, so the
            // document is traversed again whenever it is enumerated.
            var _enumerations = from Pupilla in _items
                                select Pupilla;

            // Distinct keeps the first element of each group the comparer treats as equal. OrderBy
            // then sorts by Value with the default string comparison, so values are ordered as
            // text rather than as numbers.
            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aPupilla => aPupilla.Value);
            
            // Count runs Distinct and OrderBy once, and the ToArray below runs them again from
            // scratch over the document.
            this.NumberOfSourceEnumerations = _enumerations.Count();

            // Only the string values go into Source, so the editor receives plain text rather than
            // the XElement nodes.
            this.Source = _enumerations.Select(aPupilla => aPupilla.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class RespirationStateEditor : SingleItemSelectListEditor
    {

        #region Constructor

        public RespirationStateEditor(TextBlock theTarget)
        {
            Title = "Atmung - Lage";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // The Lage name also appears under Bewusstsein and Kreislauf. Which entries are
            // counted is decided only by the parent element this query starts from.
            var _items = from Respiration in MedicalRecordProvider.Instance.Emergencys.Descendants("Atmung")
                         where Respiration.Element("Lage") != null
                         select Respiration.Element("Lage");

            this.NumberOfSourceItems = _items.Count();

            // The provider's respiration list is offered as the choices, whatever values the
            // records contain.
            var _enumerations = EmergencyEnumerationListProvider.Instance.GetRespirationStateIdEnumerations();

            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class RespirationFrequencyEditor : SingleItemEditListEditor
    {

        #region Constructor

        public RespirationFrequencyEditor(TextBlock theTarget)
        {
            Title = "Atmung - Frequenz";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            var _items = from Respiration in MedicalRecordProvider.Instance.Emergencys.Descendants("Atmung")
                         where Respiration.Element("Frequenz") != null
                         select Respiration.Element("Frequenz");

            this.NumberOfSourceItems = _items.Count();

            // For Frequenz values "80", "80" and "72", NumberOfSourceItems is 3. If the comparer
            // matches equal values, two elements remain, and Source becomes ["72", "80"].
            var _enumerations = from Frequency in _items
                                select Frequency;

            // Ordering as text means a frequency of "100" sorts before "80", because '1' precedes
            // '8' in the first character compared.
            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aFequency => aFequency.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.Select(aFequency => aFequency.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationStateEditor : SingleItemSelectListEditor
    {
        #region Constructor

        public CirculationStateEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Lage";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // Counts each Kreislauf that has a Lage child, no matter whether that child holds any
            // text.
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Lage") != null
                         select Circulation.Element("Lage");

            this.NumberOfSourceItems = _items.Count();

            // Choices come from the circulation state list in the provider, independent of the
            // counted entries.
            var _enumerations = EmergencyEnumerationListProvider.Instance.GetCirculationStateIdEnumerations();
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationFrequencyEditor : SingleItemEditListEditor
    {

        #region Constructor

        public CirculationFrequencyEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Frequenz";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Frequenz") != null
                         select Circulation.Element("Frequenz");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = from Frequency in _items
                                select Frequency;

            // Duplicates collapse and values sort as text, exactly as in the respiration frequency
            // editor, so "100" again lands before "90".
            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aFequency => aFequency.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.Select(aFequency => aFequency.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationRhythmusEditor : SingleItemSelectListEditor
    {

        #region Constructor

        public CirculationRhythmusEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Rhythmus";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Rhythmus") != null
                         select Circulation.Element("Rhythmus");

            this.NumberOfSourceItems = _items.Count();

            // The rhythm choices are a fixed provider list. The Rhythmus entries counted above
            // only feed NumberOfSourceItems.
            var _enumerations = EmergencyEnumerationListProvider.Instance.GetCirculationRhythmusIdEnumerations();
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationPressureEditor : SingleItemEditListEditor
    {

        #region Constructor

        public CirculationPressureEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Blutdruck";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // No Trim test applies here, unlike Temperatur. An empty or whitespace-only Blutdruck
            // element passes the filter, and its blank value can end up as an entry in Source.
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Blutdruck") != null
                         select Circulation.Element("Blutdruck");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = from Pressure in _items
                                select Pressure;

            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aPressure => aPressure.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.Select(aPressure => aPressure.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationOxygenConcentrationEditor : SingleItemEditListEditor
    {

        #region Constructor

        public CirculationOxygenConcentrationEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Blutsauerstoff";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // Only the first Blutsauerstoff child of each Kreislauf is read. Any further ones
            // under the same parent are ignored.
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Blutsauerstoff") != null
                         select Circulation.Element("Blutsauerstoff");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = from OxygenConcentration in _items
                                select OxygenConcentration;

            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aOxygenConcentration => aOxygenConcentration.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            // The text of the surviving elements becomes the offered list, sorted as strings by
            // the OrderBy above.
            this.Source = _enumerations.Select(aOxygenConcentration => aOxygenConcentration.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationBloodSugarEditor : SingleItemEditListEditor
    {

        #region Constructor

        public CirculationBloodSugarEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Blutzucker";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // Blank Blutzucker elements are not filtered out, so they count toward
            // NumberOfSourceItems and can appear as an entry.
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Blutzucker") != null
                         select Circulation.Element("Blutzucker");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = from BloodSugar in _items
                                select BloodSugar;

            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aBloodSugar => aBloodSugar.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.Select(aBloodSugar => aBloodSugar.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class CirculationTemperatureEditor : SingleItemEditListEditor
    {

        #region Constructor

        public CirculationTemperatureEditor(TextBlock theTarget)
        {
            Title = "Kreislauf - Temperatur";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // The extra Trim test drops elements whose value is empty or only whitespace. For
            // example, "  " trims to "" and is excluded from both counts and from Source.
            var _items = from Circulation in MedicalRecordProvider.Instance.Emergencys.Descendants("Kreislauf")
                         where Circulation.Element("Temperatur") != null && Circulation.Element("Temperatur").Value.Trim() != ""
                         select Circulation.Element("Temperatur");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = from Temperature in _items
                                select Temperature;

            _enumerations = _enumerations.Distinct(new ElementValueEqualityComparer()).OrderBy(aTemperature => aTemperature.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            // The values go into Source untrimmed, because Trim was used only in the filter and
            // not in the projection.
            this.Source = _enumerations.Select(aTemperature => aTemperature.Value).ToArray();

            SetEditor();
        }

    }

    // CLASS ========================================================================================

    internal class ReannouncementEditor : SingleItemEditListEditor
    {

        #region Constructor

        public ReannouncementEditor(TextBlock theTarget)
        {
            Title = "Befund - Verdachtsdiagnose";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {
            // Reads the VerdachtsDiagnose attribute of each Befund rather than a child element.
            // Missing or blank attributes are skipped, as in the Temperatur query.
            var _items = from Diagnostic in MedicalRecordProvider.Instance.Emergencys.Descendants("Befund")
                         where Diagnostic.Attribute("VerdachtsDiagnose") != null && Diagnostic.Attribute("VerdachtsDiagnose").Value.Trim() != ""
                         select Diagnostic.Attribute("VerdachtsDiagnose");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = from Reannouncement in _items
                                select Reannouncement;

            // The sequence holds XAttribute objects, so the attribute comparer is passed here.
            // Sorting and the text-ordering rule are the same as for the element editors.
            _enumerations = _enumerations.Distinct(new AttributeValueEqualityComparer()).OrderBy(aReannouncement => aReannouncement.Value);
            
            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.Select(aReannouncement => aReannouncement.Value).ToArray();

            SetEditor();
        }

    }


    // CLASS ========================================================================================

    internal class DiseasesEditor : MultiItemEditListEditor
    {

        #region Constructor

        public DiseasesEditor(TextBlock theTarget)
        {
            Title = "Befund - Erkrankungen";            
            InitializeEditor(theTarget);
        }

        #endregion


        #region MultiItemEditListEditor

        public override void StartEditor()
        {                     
            // Elements descends only one level per step. An Aussage therefore counts only when it
            // is a direct child of an Erkrankungen that is itself a direct child of some Befund,
            // while Befund may sit at any depth. Each qualifying Aussage contributes its Titel
            // once.
            var _items = from Statement in MedicalRecordProvider.Instance.Emergencys.Descendants("Befund").Elements("Erkrankungen").Elements("Aussage")
                         where Statement.Attribute("Titel") != null && Statement.Attribute("Titel").Value.Trim() != ""
                         select Statement.Attribute("Titel");

            this.NumberOfSourceItems = _items.Count();

            // The range variable Title hides the editor's Title property only inside this query.
            // The caption set in the constructor is unaffected.
            var _enumerations = from Title in _items
                                select Title;

            _enumerations = _enumerations.Distinct(new AttributeValueEqualityComparer()).OrderBy(aTitle => aTitle.Value);

            this.NumberOfSourceEnumerations = _enumerations.Count();

            // Source holds one entry per distinct title and reaches the multi-item base class the
            // same way the single-item editors pass theirs.
            this.Source = _enumerations.Select(aTitle => aTitle.Value).ToArray();

            SetEditor();
        }

        #endregion
    }

    // CLASS ========================================================================================

    internal class InfectionEditor : SingleItemSelectListEditor
    {

        #region Constructor

        public InfectionEditor(TextBlock theTarget)
        {
            Title = "Befund - Erkrankungen: Infektion";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {                      
            // Descendants also finds Erkrankungen nested deeper under Befund, unlike the
            // direct-child path in DiseasesEditor. An empty Infektion attribute is still counted
            // because no Trim test is applied.
            var _items = from Diseases in MedicalRecordProvider.Instance.Emergencys.Descendants("Befund").Descendants("Erkrankungen")
                         where Diseases.Attribute("Infektion") != null
                         select Diseases.Attribute("Infektion");

            this.NumberOfSourceItems = _items.Count();

            var _enumerations = EmergencyEnumerationListProvider.Instance.GetInfectionIdEnumerations();

            this.NumberOfSourceEnumerations = _enumerations.Count();

            this.Source = _enumerations.ToArray();

            SetEditor();
        }
    }

    // CLASS ========================================================================================

    internal class IntoxicationEditor : SingleItemSelectListEditor
    {

        #region Constructor

        public IntoxicationEditor(TextBlock theTarget)
        {
            Title = "Befund - Erkrankungen: Vergiftung";
            InitializeEditor(theTarget);
        }

        #endregion

        public override void StartEditor()
        {                      
            // Blank Vergiftung attributes are skipped before counting, unlike Infektion.
            // NumberOfSourceItems therefore counts only entries that contain text.
            var _items = from Diseases in MedicalRecordProvider.Instance.Emergencys.Descendants("Befund").Descendants("Erkrankungen")
                         where Diseases.Attribute("Vergiftung") != null && Diseases.Attribute("Vergiftung").Value.Trim() != ""
                         select Diseases.Attribute("Vergiftung");

            this.NumberOfSourceItems = _items.Count();

            // The choices still come from the provider, so the Trim filter above changes only
            // NumberOfSourceItems and not what the list offers.
            var _enumerations = EmergencyEnumerationListProvider.Instance.GetIntoxicationIdEnumerations();

            this.NumberOfSourceEnumerations = _enumerations.Count();
            
            this.Source = _enumerations.ToArray();

            SetEditor();
        }

    }
}
