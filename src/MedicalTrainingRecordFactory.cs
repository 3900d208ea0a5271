/*
 * Builds one XML document for a training in four variants: scripts, data pages, call sheets and
 * processings. Each public method asks a private record builder for a Training root holding a
 * TrainingSpecification. It then walks the training's Sequences, keeps those that
 * IsSequenceApplicable accepts, turns each into a per-sequence element with inherited helpers, and
 * gathers them under MedicalRecords. The scripts and data-page variants then call
 * SetTrainingSummary, which reads that MedicalRecords back to build material lists, actor lists
 * and coverage. The summary helpers share state only through the tree: each step adds a named
 * container, and later steps find it again by that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
	/// <summary>
	/// GetStudyScriptData, GetStudyDataPageData, the Transform and Recreate steps and
	/// AddAbcdeActionsDonutsData are not declared here, so they come from MedicalRecordFactory.
	/// This class only chains them and derives training-wide summaries from what they return.
	/// </summary>
	public class MedicalTrainingRecordFactory : MedicalRecordFactory
	{
		#region Methods

		/// <summary>
		/// Each applicable sequence must have StoryBook and Location children; if either is
		/// missing, the .Value access throws NullReferenceException. When Sequences is null, the
		/// result still gets an empty MedicalRecords and a summary built over zero records.
		/// </summary>
		public XElement GetTrainingScriptsData(Training theTraining, string theQualificationTitle)
		{
			XElement anXElement = GetTrainingScriptsRecord(theTraining, theQualificationTitle);

			XElement aMedicalRecordsXElement = new XElement("MedicalRecords");
			if (theTraining.Sequences != null)
			{
				foreach (XElement aStudyScriptXElement in theTraining.Sequences)
				{
					if (theTraining.IsSequenceApplicable(aStudyScriptXElement))
					{
						string aStoryBookCode = aStudyScriptXElement.Element("StoryBook").Value;
						string aLocationCode = aStudyScriptXElement.Element("Location").Value;
						// A sequence without a Laterality element takes the provider's
						// DefaultLaterality, so every script call gets a laterality code.
						string aLateralityCode = (aStudyScriptXElement.Element("Laterality") != null ? aStudyScriptXElement.Element("Laterality").Value : MedicalRecordProvider.Instance.DefaultLaterality);
						// Collects the text of each StressFactor child in document order; for
						// example, two StressFactor children give a two-element array. If
						// StressFactors is absent, an empty array is passed instead of null.
						string[] aStressFactors = (aStudyScriptXElement.Element("StressFactors") != null ? aStudyScriptXElement.Element("StressFactors").Elements("StressFactor").Select(aStressFactor => aStressFactor.Value).ToArray() : new string[] { });
						aMedicalRecordsXElement.Add(GetStudyScriptData(aStoryBookCode, aLocationCode, theQualificationTitle, aLateralityCode, aStressFactors));
					}
				}
			}
			// MedicalRecords must be attached before SetTrainingSummary, because every summary
			// helper looks it up with theTrainingRecord.Element("MedicalRecords"); without it
			// those lookups return null and throw.
			anXElement.Add(aMedicalRecordsXElement);
			SetTrainingSummary(anXElement);

			return anXElement;
		}

		/// <summary>
		/// Same loop as the scripts variant, but only the StoryBook code reaches the per-sequence
		/// builder. Location, laterality and stress factors are not read here.
		/// </summary>
		public XElement GetTrainingDataPagesData(Training theTraining)
		{
			XElement anXElement = GetTrainingDataPagesRecord(theTraining);

			XElement aMedicalRecordsXElement = new XElement("MedicalRecords");
			if (theTraining.Sequences != null)
			{
				foreach (XElement aStudyScriptXElement in theTraining.Sequences)
				{
					if (theTraining.IsSequenceApplicable(aStudyScriptXElement))
					{
						aMedicalRecordsXElement.Add(GetStudyDataPageData(aStudyScriptXElement.Element("StoryBook").Value));
					}
				}
			}
			anXElement.Add(aMedicalRecordsXElement);
			SetTrainingSummary(anXElement);

			return anXElement;
		}

		/// <summary>
		/// Each step returns the element the next step works on, so every result is assigned back
		/// before the next call. The order is script data, then the call-sheet transform, then the
		/// location rebuild. This variant adds no TrainingSummary.
		/// </summary>
		public XElement GetTrainingCallSheetsData(Training theTraining, string theQualificationTitle)
		{
			XElement anXElement = GetTrainingCallSheetsRecord(theTraining, theQualificationTitle);

			XElement aMedicalRecordsXElement = new XElement("MedicalRecords");
			if (theTraining.Sequences != null)
			{
				foreach (XElement aStudyScriptXElement in theTraining.Sequences)
				{
					if (theTraining.IsSequenceApplicable(aStudyScriptXElement))
					{
						string aStoryBookCode = aStudyScriptXElement.Element("StoryBook").Value;
						string aLocationCode = aStudyScriptXElement.Element("Location").Value;
						string aLateralityCode = (aStudyScriptXElement.Element("Laterality") != null ? aStudyScriptXElement.Element("Laterality").Value : MedicalRecordProvider.Instance.DefaultLaterality);
						string[] aStressFactors = (aStudyScriptXElement.Element("StressFactors") != null ? aStudyScriptXElement.Element("StressFactors").Elements("StressFactor").Select(aStressFactor => aStressFactor.Value).ToArray() : new string[] { });
						XElement aStudyScriptDataXElement = GetStudyScriptData(aStoryBookCode, aLocationCode, theQualificationTitle, aLateralityCode, aStressFactors);
						aStudyScriptDataXElement = TransformStudyScriptDataToCallSheetData(aStudyScriptDataXElement);
						aStudyScriptDataXElement = RecreateLocationData(aStudyScriptDataXElement);
						aMedicalRecordsXElement.Add(aStudyScriptDataXElement);
					}
				}
			}
			anXElement.Add(aMedicalRecordsXElement);

			return anXElement;
		}

		/// <summary>
		/// Uses the same chain as the call-sheet variant, but with the processing transform, and
		/// then AddAbcdeActionsDonutsData runs after the location rebuild. No TrainingSummary is
		/// added.
		/// </summary>
		public XElement GetTrainingProcessingsData(Training theTraining, string theQualificationTitle)
		{
			XElement anXElement = GetTrainingProcessingsRecord(theTraining, theQualificationTitle);

			XElement aMedicalRecordsXElement = new XElement("MedicalRecords");
			if (theTraining.Sequences != null)
			{
				foreach (XElement aStudyScriptXElement in theTraining.Sequences)
				{
					if (theTraining.IsSequenceApplicable(aStudyScriptXElement))
					{
						string aStoryBookCode = aStudyScriptXElement.Element("StoryBook").Value;
						string aLocationCode = aStudyScriptXElement.Element("Location").Value;
						string aLateralityCode = (aStudyScriptXElement.Element("Laterality") != null ? aStudyScriptXElement.Element("Laterality").Value : MedicalRecordProvider.Instance.DefaultLaterality);
						string[] aStressFactors = (aStudyScriptXElement.Element("StressFactors") != null ? aStudyScriptXElement.Element("StressFactors").Elements("StressFactor").Select(aStressFactor => aStressFactor.Value).ToArray() : new string[] { });
						XElement aStudyScriptDataXElement = GetStudyScriptData(aStoryBookCode, aLocationCode, theQualificationTitle, aLateralityCode, aStressFactors);
						aStudyScriptDataXElement = TransformStudyScriptDataToProcessingData(aStudyScriptDataXElement);
						aStudyScriptDataXElement = RecreateLocationData(aStudyScriptDataXElement);
						aStudyScriptDataXElement = AddAbcdeActionsDonutsData(aStudyScriptDataXElement);
						aMedicalRecordsXElement.Add(aStudyScriptDataXElement);
					}
				}
			}
			anXElement.Add(aMedicalRecordsXElement);

			return anXElement;
		}

		#endregion

		#region Methods -> Record

		/// <summary>
		/// The Code attribute on TrainingType is read again later by
		/// SetTrainingSpecification1Coverage to decide which coverage sections appear. The remarks
		/// element is added only when InformationFilePath is non-null.
		/// </summary>
		private XElement GetTrainingScriptsRecord(Training theTraining, string theQualificationTitle)
		{
			XElement anXElement = new XElement("Training");

			XElement aTrainingSpecificationXElement = new XElement("TrainingSpecification");
			aTrainingSpecificationXElement.Add(new XElement("TrainingTitle", theTraining.Title));
			aTrainingSpecificationXElement.Add(new XElement("TrainingType", new XAttribute("Code", "Scripts"), "Drehbücher"));
			aTrainingSpecificationXElement.Add(new XElement("TrainingQualification", theQualificationTitle));
			aTrainingSpecificationXElement.Add(theTraining.GetTableOfContent("Scripts"));
			if (theTraining.InformationFilePath != null) aTrainingSpecificationXElement.Add(theTraining.GetRemarksInformation());
			anXElement.Add(aTrainingSpecificationXElement);

			return anXElement;
		}

		/// <summary>
		/// Unlike the other record builders, this one takes no qualification title, so the
		/// data-page specification has no TrainingQualification element.
		/// </summary>
		private XElement GetTrainingDataPagesRecord(Training theTraining)
		{
			XElement anXElement = new XElement("Training");

			XElement aTrainingSpecificationXElement = new XElement("TrainingSpecification");
			aTrainingSpecificationXElement.Add(new XElement("TrainingTitle", theTraining.Title));
			aTrainingSpecificationXElement.Add(new XElement("TrainingType", new XAttribute("Code", "DataPages"), "Datenblätter"));
			aTrainingSpecificationXElement.Add(theTraining.GetTableOfContent("DataPages"));
			if (theTraining.InformationFilePath != null) aTrainingSpecificationXElement.Add(theTraining.GetRemarksInformation());
			anXElement.Add(aTrainingSpecificationXElement);

			return anXElement;
		}
		
		/// <summary>
		/// Call-sheet and processing specifications never include remarks, whatever
		/// InformationFilePath holds.
		/// </summary>
		private XElement GetTrainingCallSheetsRecord(Training theTraining, string theQualificationTitle)
		{
			XElement anXElement = new XElement("Training");

			XElement aTrainingSpecificationXElement = new XElement("TrainingSpecification");
			aTrainingSpecificationXElement.Add(new XElement("TrainingTitle", theTraining.Title));
			aTrainingSpecificationXElement.Add(new XElement("TrainingType", new XAttribute("Code", "CallSheets"), "Mimendispositionen (Call Sheets)"));
			aTrainingSpecificationXElement.Add(new XElement("TrainingQualification", theQualificationTitle));
			aTrainingSpecificationXElement.Add(theTraining.GetTableOfContent("CallSheets"));
			anXElement.Add(aTrainingSpecificationXElement);

			return anXElement;
		}

		private XElement GetTrainingProcessingsRecord(Training theTraining, string theQualificationTitle)
		{
			XElement anXElement = new XElement("Training");

			XElement aTrainingSpecificationXElement = new XElement("TrainingSpecification");
			aTrainingSpecificationXElement.Add(new XElement("TrainingTitle", theTraining.Title));
			aTrainingSpecificationXElement.Add(new XElement("TrainingType", new XAttribute("Code", "Processings"), "Versorgungspläne (Processings)"));
			aTrainingSpecificationXElement.Add(new XElement("TrainingQualification", theQualificationTitle));
			aTrainingSpecificationXElement.Add(theTraining.GetTableOfContent("Processings"));
			anXElement.Add(aTrainingSpecificationXElement);

			return anXElement;
		}

		/// <summary>
		/// Requires SetTrainingSummary to have already added TrainingSummary.
		/// Specification1Coverage must exist before its helpers run, and each helper looks that
		/// container up by name.
		/// </summary>
		private void SetTrainingCoverage(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Add(new XElement("TrainingCoverage"));

			SetTrainingSpecification1Coverage(theTrainingRecord);
			SetTrainingSpecification2Coverage(theTrainingRecord);
		}
		
		private void SetTrainingSpecification1Coverage(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Add(new XElement("Specification1Coverage"));

			SetTrainingEmergencysCoverage(theTrainingRecord);
			// Locations and StressFactors coverage are produced only for the Scripts type code. A
			// data-page training therefore gets only the Emergencys list under
			// Specification1Coverage.
			if (theTrainingRecord.Element("TrainingSpecification").Element("TrainingType").Attribute("Code").Value == "Scripts") SetTrainingLocationsCoverage(theTrainingRecord);
			if (theTrainingRecord.Element("TrainingSpecification").Element("TrainingType").Attribute("Code").Value == "Scripts") SetTrainingStressFactorsCoverage(theTrainingRecord);
		}

		/// <summary>
		/// Collects every Emergencys statement from every actor's Coverage across all records. It
		/// sorts them by value, and then Distinct with ElementValueEqualityComparer keeps the first
		/// element of each equal group in that sorted order.
		/// </summary>
		private void SetTrainingEmergencysCoverage(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Add(new XElement("Emergencys",
				new XAttribute("Title", "Notfallarten"),
				theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("Actors").Elements("Actor").Elements("Coverage").Elements("Emergencys").Elements("Statement").OrderBy(aStatement => aStatement.Value).Distinct(new ElementValueEqualityComparer()).Select(aStatement => aStatement)
			));
		}

		private void SetTrainingLocationsCoverage(XElement theTrainingRecord)
		{
			// The source statements already have parents, so LINQ to XML adds copies under
			// Locations; attributes set later here change only those copies.
			theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Add(new XElement("Locations", 
				new XAttribute("Title", "Notfallorte"),
				theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("SequenceSummary").Elements("SequenceCoverage").Elements("Locations").Elements("Statement").OrderBy(aStatement => aStatement.Value).Distinct(new ElementValueEqualityComparer()).Select(aStatement => aStatement)
			));
			// The "keine" entry is removed only when other entries exist. For example, {"A",
			// "keine"} becomes {"A"}, while a list holding only "keine" keeps it, so Locations is
			// never left empty just by this step.
			if (theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Element("Locations").Elements("Statement").Count() > 1)
			{
				theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Element("Locations").Elements("Statement").Where(aStatement => aStatement.Value == "keine").Select(aStatement => aStatement).Remove();
			}
			// Each remaining location gets a Reference of the form Location::value; for example,
			// "A" gets "Location::A".
			foreach (var aStatement in theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Element("Locations").Elements("Statement").Where(aLocation => aLocation.Value != "keine"))
			{
				// References skip the "keine" placeholder, so the placeholder never gets one.
				aStatement.Add(new XAttribute("Reference", string.Format("Location::{0}", aStatement.Value)));
			}
		}

		/// <summary>
		/// Built the same way as Locations, with the same rule for dropping "keine", but these
		/// statements get no Reference attribute.
		/// </summary>
		private void SetTrainingStressFactorsCoverage(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Add(new XElement("StressFactors", 
				new XAttribute("Title", "Stressfaktoren"),
				theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("Actors").Elements("Actor").Elements("Coverage").Elements("StressFactors").Elements("Statement").OrderBy(aStatement => aStatement.Value).Distinct(new ElementValueEqualityComparer()).Select(aStatement => aStatement)
			));
			if (theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Element("StressFactors").Elements("Statement").Count() > 1) theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification1Coverage").Element("StressFactors").Elements("Statement").Where(aStatement => aStatement.Value == "keine").Select(aStatement => aStatement).Remove();
		}

		private void SetTrainingSpecification2Coverage(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Add(new XElement("Specification2Coverage"));

			SetTrainingSequencesCoverage(theTrainingRecord);
		}
		
		/// <summary>
		/// Takes one Study statement per record, sorted by value. There is no Distinct here, so two
		/// records with the same study text produce two entries.
		/// </summary>
		private void SetTrainingSequencesCoverage(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingCoverage").Element("Specification2Coverage").Add(new XElement("Topics",
				new XAttribute("Title", "Sequenzen"),
				theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("SequenceSpecification").Elements("Study").Elements("Statement").OrderBy(aStatement => aStatement.Value).Select(aStatement => aStatement)
			));
		}
		
		/// <summary>
		/// The three helpers append under TrainingSummary in call order: material, then actors,
		/// then coverage. Material may add nothing at all, in which case actors comes first.
		/// </summary>
		private void SetTrainingSummary(XElement theTrainingRecord)
		{
			theTrainingRecord.Add(new XElement("TrainingSummary"));

			SetTrainingMaterialSummary(theTrainingRecord);
			SetTrainingActorsSummary(theTrainingRecord);
			SetTrainingCoverage(theTrainingRecord);
		}
		
		private void SetTrainingActorsSummary(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Add(new XElement("TrainingActors"));

			SetTrainingActorsSummaryByStudys(theTrainingRecord);
			SetTrainingActorsSummaryByParts(theTrainingRecord);
		}

		/// <summary>
		/// The counter i follows the document order of MedicalRecord elements, starting at 1, so
		/// the second record's title begins "Sequenz 2: ". Every record must have
		/// SequenceSpecification/Study/Statement and an Actors element, or the chained Element
		/// calls throw.
		/// </summary>
		private void SetTrainingActorsSummaryByStudys(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingActors").Add(new XElement("SequenceList"));

			XElement aSequenceListXElement = theTrainingRecord.Element("TrainingSummary").Element("TrainingActors").Element("SequenceList");

			int i = 0;
			foreach (XElement aMedicalRecordXElement in theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord"))
			{
				i++;
				// Actors are sorted by their Title attribute. Each Statement's Postfix shows the
				// provider's display name for the actor's Part code, wrapped in parentheses with a
				// leading space.
				aSequenceListXElement.Add(new XElement("Sequence",
					new XAttribute("Title", string.Format("Sequenz {0}: {1}", i.ToString(), aMedicalRecordXElement.Element("SequenceSpecification").Element("Study").Element("Statement").Value)),
					aMedicalRecordXElement.Element("Actors").Elements("Actor").OrderBy(aActor => aActor.Attribute("Title").Value).Select(aActor => new XElement("Statement",
						new XAttribute("Postfix", string.Format(" ({0})", MedicalRecordProvider.Instance.GetPartDisplayName(aActor.Attribute("Part").Value))),
						aActor.Attribute("Title").Value
						))
				));
			}
		}
		
		/// <summary>
		/// The TrainingMaterial container is created only when at least one record has
		/// SequenceSummary/SequenceMaterial, so the two material helpers below always find it.
		/// </summary>
		private void SetTrainingMaterialSummary(XElement theTrainingRecord)
		{
			if (theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("SequenceSummary").Elements("SequenceMaterial").Any())
			{
				theTrainingRecord.Element("TrainingSummary").Add(new XElement("TrainingMaterial"));

				SetTrainingMaterialSummaryBySequences(theTrainingRecord);
				SetTrainingMaterialSummaryByObjects(theTrainingRecord);
			}
		}
		
		private void SetTrainingMaterialSummaryBySequences(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingMaterial").Add(new XElement("SequenceList"));

			XElement aSequenceListXElement = theTrainingRecord.Element("TrainingSummary").Element("TrainingMaterial").Element("SequenceList");

			int i = 0;
			foreach (XElement aMedicalRecordXElement in theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord"))
			{
				// i is incremented before the material checks, so titles keep each record's
				// position even when other records are skipped. For example, if only records 1 and
				// 3 have material, the titles read "Sequenz 1" and "Sequenz 3", the same numbers
				// used in the actor lists.
				i++;
				if (aMedicalRecordXElement.Element("SequenceSummary") != null)
					if (aMedicalRecordXElement.Element("SequenceSummary").Element("SequenceMaterial") != null)
						aSequenceListXElement.Add(new XElement("Sequence",
							new XAttribute("Title", string.Format("Sequenz {0}: {1}", i.ToString(), aMedicalRecordXElement.Element("SequenceSpecification").Element("Study").Element("Statement").Value)),
							aMedicalRecordXElement.Element("SequenceSummary").Element("SequenceMaterial").Descendants("Statement").OrderBy(aStatement => aStatement.Value).Select(aStatement => new XElement("Statement",
								aStatement.Attribute("Qualification"),
								aStatement.Attribute("Number"),
								new XAttribute("Postfix", string.Format(" ({0})", aStatement.Parent.Attribute("Title").Value == "Realistische Unfall-Darstellung" ? "RUD" : aStatement.Parent.Attribute("Title").Value)),
								aStatement.Value
								))
						));
			}
		}
		
		/// <summary>
		/// The item list is built once and filtered by Part for each group, so the Patient list is
		/// written before the Bystander list.
		/// </summary>
		private void SetTrainingActorsSummaryByParts(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingActors").Add(new XElement("PartList"));

			IList<SequenceActorsSummaryItem> anActorsSummaryByParts = GetTrainingActorsSummaryByPartsItems(theTrainingRecord);
			SetTrainingActorsSummaryByPartsPatient(theTrainingRecord, anActorsSummaryByParts);
			SetTrainingActorsSummaryByPartsBystander(theTrainingRecord, anActorsSummaryByParts);
		}

		/// <summary>
		/// Groups are appended in the order Equipment, Requisite, MakeUp, whatever order the items
		/// were collected in.
		/// </summary>
		private void SetTrainingMaterialSummaryByObjects(XElement theTrainingRecord)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingMaterial").Add(new XElement("ObjectList"));

			IList<SequenceMaterialSummaryItem> aMaterialSummaryByObjectsGroup = GetTrainingMaterialSummaryByObjectsItems(theTrainingRecord);
			SetTrainingMaterialSummaryByMaterialGroupEquipment(theTrainingRecord, aMaterialSummaryByObjectsGroup);
			SetTrainingMaterialSummaryByMaterialGroupRequisite(theTrainingRecord, aMaterialSummaryByObjectsGroup);
			SetTrainingMaterialSummaryByMaterialGroupMakeUp(theTrainingRecord, aMaterialSummaryByObjectsGroup);
		}

		#endregion

		#region Methods (summary helper)

		/// <summary>
		/// Flattens the actors of every record into Part and Statement pairs. Each Statement
		/// records its sequence number in the Postfix, for example " (Sequenz 2)", so the same
		/// title used in two sequences appears twice.
		/// </summary>
		private IList<SequenceActorsSummaryItem> GetTrainingActorsSummaryByPartsItems(XElement theTrainingRecord)
		{
			IList<SequenceActorsSummaryItem> anActorsSummaryByPartsGroup = new List<SequenceActorsSummaryItem>();

			int i = 0;
			foreach (XElement aMedicalRecordXElement in theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord"))
			{
				i++;
				foreach (XElement aActorXElement in aMedicalRecordXElement.Element("Actors").Elements("Actor"))
				{
					anActorsSummaryByPartsGroup.Add(new SequenceActorsSummaryItem(aActorXElement.Attribute("Part").Value,
						new XElement("Statement",
							new XAttribute("Postfix", string.Format(" (Sequenz {0})", i.ToString())),
							aActorXElement.Attribute("Title").Value
						)
					));
				}
			}

			return anActorsSummaryByPartsGroup;
		}
		
		/// <summary>
		/// A Patient element is always added, even with no patient items, whereas the Bystander
		/// group is added only when at least one bystander exists.
		/// </summary>
		private void SetTrainingActorsSummaryByPartsPatient(XElement theTrainingRecord, IList<SequenceActorsSummaryItem> theItems)
		{
			theTrainingRecord.Element("TrainingSummary").Element("TrainingActors").Element("PartList").Add(new XElement("Patient", 
				new XAttribute("Title", "Patienten"),
				theItems.Where(aItem => aItem.Part == "Patient").OrderBy(aItem => aItem.Statement.Value).Select(aItem => aItem.Statement)
			));
		}
		
		/// <summary>
		/// Only the Part codes "Patient" and "Bystander" are shown, so actors with any other Part
		/// code are collected but appear in neither list.
		/// </summary>
		private void SetTrainingActorsSummaryByPartsBystander(XElement theTrainingRecord, IList<SequenceActorsSummaryItem> theItems)
		{
			if (theItems.Where(aItem => aItem.Part == "Bystander").Any()) theTrainingRecord.Element("TrainingSummary").Element("TrainingActors").Element("PartList").Add(new XElement("Bystander",
				new XAttribute("Title", "Statisten"),
				theItems.Where(aItem => aItem.Part == "Bystander").OrderBy(aItem => aItem.Statement.Value).Select(aItem => aItem.Statement)
			));
		}

		/// <summary>
		/// Follows the same numbering rule as SetTrainingMaterialSummaryBySequences, so sequence
		/// numbers stay aligned across the two material views.
		/// </summary>
		private IList<SequenceMaterialSummaryItem> GetTrainingMaterialSummaryByObjectsItems(XElement theTrainingRecord)
		{
			IList<SequenceMaterialSummaryItem> aMaterialSummaryByObjectsGroup = new List<SequenceMaterialSummaryItem>();
			
			int i = 0;
			foreach (XElement aMedicalRecordXElement in theTrainingRecord.Element("MedicalRecords").Elements("MedicalRecord"))
			{
				i++;
				if (aMedicalRecordXElement.Element("SequenceSummary") != null)
					if (aMedicalRecordXElement.Element("SequenceSummary").Element("SequenceMaterial") != null)
						foreach (XElement aStatementXElement in aMedicalRecordXElement.Element("SequenceSummary").Element("SequenceMaterial").Descendants("Statement"))
						{
							// The material group is the local name of the statement's parent
							// element. Statements whose parent is not named Equipment, Requisite
							// or MakeUp are gathered here but never written to ObjectList.
							aMaterialSummaryByObjectsGroup.Add(new SequenceMaterialSummaryItem(aStatementXElement.Parent.Name.LocalName,
								new XElement("Statement",
									aStatementXElement.Attribute("Qualification"),
									aStatementXElement.Attribute("Number"),
									new XAttribute("Postfix", string.Format(" (Sequenz {0})", i.ToString())),
									aStatementXElement.Value
								)
							));
						}
			}
			
			return aMaterialSummaryByObjectsGroup;
		}

		/// <summary>
		/// Each group is written only if it has items, and its statements are sorted by value. The
		/// statements are not deduplicated across sequences, so the Postfix is what tells repeated
		/// items apart.
		/// </summary>
		private void SetTrainingMaterialSummaryByMaterialGroupEquipment(XElement theTrainingRecord, IList<SequenceMaterialSummaryItem> theItems)
		{
			if (theItems.Where(aItem => aItem.MaterialGroup == "Equipment").Any())
				theTrainingRecord.Element("TrainingSummary").Element("TrainingMaterial").Element("ObjectList").Add(new XElement("Equipment",
					new XAttribute("Title", "Ausrüstung"),
					theItems.Where(aItem => aItem.MaterialGroup == "Equipment").OrderBy(aItem => aItem.Statement.Value).Select(aItem => aItem.Statement)
				));
		}
		
		/// <summary>
		/// Same rule as Equipment, applied to items grouped under MakeUp.
		/// </summary>
		private void SetTrainingMaterialSummaryByMaterialGroupMakeUp(XElement theTrainingRecord, IList<SequenceMaterialSummaryItem> theItems)
		{
			if (theItems.Where(aItem => aItem.MaterialGroup == "MakeUp").Any())
				theTrainingRecord.Element("TrainingSummary").Element("TrainingMaterial").Element("ObjectList").Add(new XElement("MakeUp",
					new XAttribute("Title", "Notfalldarstellung"),
					theItems.Where(aItem => aItem.MaterialGroup == "MakeUp").OrderBy(aItem => aItem.Statement.Value).Select(aItem => aItem.Statement)
				));
		}
		
		/// <summary>
		/// Same rule as Equipment, applied to items grouped under Requisite. This group is appended
		/// before MakeUp because of the call order in SetTrainingMaterialSummaryByObjects.
		/// </summary>
		private void SetTrainingMaterialSummaryByMaterialGroupRequisite(XElement theTrainingRecord, IList<SequenceMaterialSummaryItem> theItems)
		{
			if (theItems.Where(aItem => aItem.MaterialGroup == "Requisite").Any())
				theTrainingRecord.Element("TrainingSummary").Element("TrainingMaterial").Element("ObjectList").Add(new XElement("Requisite",
					new XAttribute("Title", "Requisiten"),
					theItems.Where(aItem => aItem.MaterialGroup == "Requisite").OrderBy(aItem => aItem.Statement.Value).Select(aItem => aItem.Statement)
				));
		}

		#endregion
	}
}
