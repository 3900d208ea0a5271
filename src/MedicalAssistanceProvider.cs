/*
 * Counts how often each treatment title occurs in MedicalRecordProvider's standard and extension
 * treatments. Titles listed in GeneralTreatments.xml go to GeneralTreatments and all other titles
 * go to SpecialTreatments. Each list holds Treatment elements sorted by count, highest first, then
 * by title. The constructor builds both lists. SaveGeneralTreatmentTitles rewrites the file before
 * it rebuilds them, so the split reflects the saved titles. A title listed in the file but never
 * used in a case appears in neither list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
	public class MedicalAssistanceProvider
	{
		readonly string myGeneralTreatmentsFilePath = string.Format("{0}\\Data\\InformationManager\\GeneralTreatments.xml",
			PathProvider.Instance.ApplicationRootDirectoryPath);

		#region ---   Constructor   ---

		public MedicalAssistanceProvider()
		{
			FillTreatmentLists();
		}

		#endregion

		#region ---   Properties   ---

		public IList<XElement> GeneralTreatments { get; private set; }
		public IList<XElement> SpecialTreatments { get; private set; }

		#endregion

		#region ---   Methods   ---

		public void SaveGeneralTreatmentTitles(IList<XElement> theTitles)
		{
			// The file is written first because FillTreatmentLists reads it back to decide which
			// titles count as general.
			WriteToFile(theTitles);
			FillTreatmentLists();
		}
		public bool IsGeneralTreatmentTitle(string theTitle)
		{
			foreach (XElement aTreatment in GeneralTreatments)
			{
				// Each element here comes from CreateTreatmentList, so it always has a Title
				// child. The comparison is exact and case-sensitive.
				if (aTreatment.Element("Title").Value == theTitle)
					return true;
			}
			return false;
		}

		#endregion

		#region ---   Helpers   ---

		void FillTreatmentLists()
		{
			Dictionary<string, int> aGeneralTreatments = new Dictionary<string, int>();
			Dictionary<string, int> aSpecialTreatments = new Dictionary<string, int>();

			// Maps each title to its number of occurrences across both sources.
			Dictionary<string, int> medicalCaseTreatments = GetMedicalCaseTreatments();
			IList<string> generalTreatmentTitles = LoadGeneralTreatmentTitles();

			foreach (string aTitle in medicalCaseTreatments.Keys)
			{
				// The dictionary keys are distinct, so neither Add below can hit a duplicate key.
				if (generalTreatmentTitles.Contains(aTitle))
				{
					aGeneralTreatments.Add(aTitle, medicalCaseTreatments[aTitle]);
				}
				else
				{
					aSpecialTreatments.Add(aTitle, medicalCaseTreatments[aTitle]);
				}
			}
			GeneralTreatments = CreateTreatmentList(aGeneralTreatments);
			SpecialTreatments = CreateTreatmentList(aSpecialTreatments);
		}
		Dictionary<string, int> GetMedicalCaseTreatments()
		{
			Dictionary<string, int> treatments = new Dictionary<string, int>();
			GetMedicalCaseStandardTreatments(treatments);
			GetMedicalCaseExtensionsTreatments(treatments);

			return treatments;
		}
		IList<string> LoadGeneralTreatmentTitles()
		{
			IList<string> result = new List<string>();
			XElement data = XElement.Load(myGeneralTreatmentsFilePath);
			foreach (XElement aTreatment in data.Elements("Treatment"))
			{
				result.Add(aTreatment.Value);
			}
			return result;
		}
		IList<XElement> CreateTreatmentList(Dictionary<string, int> theTreatments)
		{
			IList<XElement> sortedTreatments = new List<XElement>();
			// For counts {A:2, C:5, B:2} the order is C, A, B. Equal counts are ordered by title.
			foreach (string aTitle in theTreatments.Keys.OrderByDescending(aTitle => theTreatments[aTitle]).ThenBy(aTitle => aTitle))
			{
				XElement newTreatment = new XElement("Treatment");
				newTreatment.Add(new XElement("Title", aTitle));
				newTreatment.Add(new XElement("Quantity", theTreatments[aTitle].ToString()));
				// For title C with count 5 this gives "C - 5".
				newTreatment.Add(new XElement("DisplayTitle", string.Format(aTitle + " - " + theTreatments[aTitle].ToString())));
				sortedTreatments.Add(newTreatment);
			}
			return sortedTreatments;
		}
		void GetMedicalCaseStandardTreatments(Dictionary<string, int> theTreatments)
		{
			foreach (XElement aMedicalCaseTreatment in MedicalRecordProvider.Instance.Treatments)
			{
				// Standard treatments keep the title in a "Titel" attribute, while extension
				// treatments keep it as the element text.
				string title = aMedicalCaseTreatment.Attribute("Titel").Value;
				SetTreatment(theTreatments, title);
			}
		}
		void GetMedicalCaseExtensionsTreatments(Dictionary<string, int> theTreatments)
		{
			foreach (XElement aMedicalCaseTreatment in MedicalRecordProvider.Instance.ExtensionsTreatments)
			{
				string title = aMedicalCaseTreatment.Value;
				SetTreatment(theTreatments, title);
			}
		}
		void SetTreatment(Dictionary<string, int> theTreatments, string aTitle)
		{
			if (theTreatments.ContainsKey(aTitle))
			{
				// A second occurrence of a title raises its count from 1 to 2.
				theTreatments[aTitle] = theTreatments[aTitle] + 1;
			}
			else
			{
				theTreatments.Add(aTitle, 1);
			}
		}
		void WriteToFile(IList<XElement> theTitles)
		{
			XElement data = CreateTitleList(theTitles);
			data.Save(myGeneralTreatmentsFilePath);
		}
		XElement CreateTitleList(IList<XElement> theTitles)
		{
			// The Version attribute records the local time of the save.
			XElement data = new XElement("Treatments",
				new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

			foreach (XElement aTitle in theTitles)
			{
				// Only each element's Title text is written and its other children are dropped.
				// Every input element must have a Title.
				data.Add(new XElement("Treatment", aTitle.Element("Title").Value));
			}
			return data;
		}

		#endregion
	}
}
