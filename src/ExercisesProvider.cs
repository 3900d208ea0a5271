/*
 * Keeps one in-memory XML tree of exercise specifications gathered from archive, pool and user
 * folders and from single files, and keeps the studies found beside each exercise file in step
 * with it. Instance builds the object on first access, and the constructor loads every source
 * whose flag is set and whose folder exists. Each exercise file is loaded, schema-checked and
 * tagged with an Origin and its DataFilePath, and then the study files in its folder are passed to
 * MedicalRecordProvider. The reload methods find exercises by Origin, remove them along with their
 * studies, and scan the folder again. Failures are rethrown wrapped in GarbeLor with a message
 * naming the step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;

namespace TorneNex.SymeLix
{
	internal class
	ExercisesProvider
	{
		/// <summary>
		/// Created lazily by Instance; the constructor is private, so this is the only object.
		/// </summary>
		private static			ExercisesProvider				myInstance				= null;
		/// <summary>
		/// Root holding one Exercise child per loaded file; the remove and reload methods match on
		/// its Origin and DataFilePath attributes.
		/// </summary>
		private					XElement						myExercises				= new XElement("Exercises");
		/// <summary>
		/// All three flags start true, and the constructor runs before any caller can change them,
		/// so the first load includes every existing source. Later changes only take effect in
		/// ReloadData.
		/// </summary>
		private					bool							myWithArchiveDataFlag	= true;
		private					bool							myWithPoolDataFlag		= true;
		private					bool							myWithUserDataFlag		= true;


		private													ExercisesProvider		()
		{
			LoadData();
		}


		// ########################################################################## Properties


		public	static	ExercisesProvider	Instance
		{
			get
			{
				if (myInstance == null)
				{
					myInstance	= new ExercisesProvider();
				}
				return myInstance;
			}
		}


		public	string	UserExercisesDataRootDirectoryPath
		{
			// The loaders below use paths relative to the working directory, so this path and the
			// folder they scan are the same only when the working directory is the application
			// root.
			get																			{	DirectoryInfo	aUserExercisesDataRootDirectoryInfo			= new DirectoryInfo		(string.Format("{0}\\Data-User\\Übungen", PathProvider.Instance.ApplicationRootDirectoryPath));
																							return				aUserExercisesDataRootDirectoryInfo.FullName;			}
		}

		public	bool				WithArchiveData
		{
			get																			{	return	myWithArchiveDataFlag;										}
			set																			{	myWithArchiveDataFlag	= value;											}
		}

		public	bool				WithPoolData
		{
			get																			{	return	myWithPoolDataFlag;											}
			set																			{	myWithPoolDataFlag		= value;											}
		}

		public	bool				WithUserData
		{
			get																			{	return	myWithUserDataFlag;											}
			set																			{	myWithUserDataFlag		= value;											}
		}


		public	IEnumerable<XElement>
							Exercises
		{
			// Deferred query over the root, so each enumeration reflects the loads and removals
			// done before it.
			get																			{	return myExercises.Elements("Exercise");							}
		}


		// ########################################################################## Public


		public	void	ReloadData()
		{
			try
			{
				// Clears everything, including exercises added through LoadExerciseFileData, then
				// loads again according to the current flags.
				LoadData();
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Reload exercises failed.", exc);
			}
		}

		/// <summary>
		/// Unlike LoadData, the per-origin reloads ignore the With flags and do not check that the
		/// folder exists. If the folder is missing, the scan throws and the exception is wrapped
		/// here.
		/// </summary>
		public	void	ReloadArchiveData()
		{
			try
			{
				RemoveArchiveData();
				AddArchiveData();
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Reload archive exercises failed.", exc);
			}
		}

		public	void	ReloadUserData()
		{
			try
			{
				RemoveUserData();
				AddUserData();
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Reload user exercises failed.", exc);
			}
		}

		public	void	ReloadPoolData()
		{
			try
			{
				RemovePoolData();
				AddPoolData();
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Reload pool exercises failed.", exc);
			}
		}

		/// <summary>
		/// Added with Origin File, which none of the per-origin reloads match, so these exercises
		/// stay until ReloadData clears the whole tree.
		/// </summary>
		public	void	LoadExerciseFileData(string theFilePath)
		{
			Instance.AddExercise(theFilePath, "File");
		}


		// ########################################################################## Private


		private	void	LoadData()
		{
			try
			{
				// Clearing runs first, so a repeated load never duplicates exercises.
				LoadApplicationData();
				if (WithArchiveData == true	&& Directory.Exists("Data-Archive\\Übungen"))		AddArchiveData();
				if (WithPoolData    == true	&& Directory.Exists("Data-Pool\\Übungen"))				AddPoolData();
				if (WithUserData    == true	&& Directory.Exists("Data-User\\Übungen"))				AddUserData();
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Load exercises failed.", exc);
			}
		}

		private	void	LoadApplicationData()
		{
			try
			{
				myExercises.RemoveAll();
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Load application data files failed.", exc);
			}
		}

		private	void	AddArchiveData()
		{
			try
			{
				// Only direct subfolders are scanned, and GetFiles without a SearchOption looks
				// only at the top of each one. A file lying directly in the archive folder, or two
				// levels down, is not picked up.
				string[] aDirectories			= Directory.GetDirectories("Data-Archive\\Übungen");

				foreach (String aDirectory in aDirectories)
				{
					string[] aFiles				= Directory.GetFiles(aDirectory, "Fallsammlung--*.xml");
					foreach (string aFileName in aFiles)
					{
						AddExercise(aFileName, "Archive");
					}
				}
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Add archive exercises from directory 'Data-Archive\\Übungen' to trainings failed.", exc);
			}
		}

		private	void	RemoveArchiveData()
		{
			try
			{
				// ToList takes a snapshot before removing, because detaching elements while the
				// lazy Elements query is being enumerated would disturb the iteration. Every
				// Exercise gets an Origin in GetExerciseSpecification, so Attribute is not null
				// here.
				IList<XElement>		anArchiveExercises						= myExercises.Elements("Exercise")
																						.Where(delegate(XElement aExercise)
																							   {	return aExercise.Attribute("Origin").Value == "Archive";	})
																						.ToList();

				foreach (XElement aArchiveExercise in anArchiveExercises)
				{
					RemoveExercise(aArchiveExercise);
				}
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Removes archive exercises from exercises failed.", exc);
			}
		}

		private	void	AddPoolData()
		{
			try
			{
				// Unlike the archive, the pool and user folders are searched recursively, so
				// matching files at any depth are loaded.
				string[] aFiles					= Directory.GetFiles("Data-Pool\\Übungen", "Fallsammlung--*.xml", SearchOption.AllDirectories);

				foreach (string aFileName in aFiles)
				{
					AddExercise(aFileName, "Pool");
				}
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Add pool exercises from directory 'Data-Pool\\Übungen' to exercises failed.", exc);
			}
		}

		private	void	RemovePoolData()
		{
			try
			{
				IList<XElement>		aPoolExercises							= myExercises.Elements("Exercise")
																						.Where(delegate(XElement aExercise)
																							   {	return aExercise.Attribute("Origin").Value == "Pool";		})
																						.ToList();

				foreach (XElement aPoolExercise in aPoolExercises)
				{
					RemoveExercise(aPoolExercise);
				}
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Removes pool exercises from trainings failed.", exc);
			}
		}

		private	void	AddUserData()
		{
			try
			{
				string[] aFiles					= Directory.GetFiles("Data-User\\Übungen", "Fallsammlung--*.xml", SearchOption.AllDirectories);

				foreach (string aFileName in aFiles)
				{
					AddExercise(aFileName, "User");
				}
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Add user exercises from directory 'Data-User\\Übungen' to exercises failed.", exc);
			}
		}

		private	void	RemoveUserData()
		{
			try
			{
				IList<XElement>		aUserExercises							= myExercises.Elements("Exercise")
																						.Where(delegate(XElement aExercise)
																							   {	return aExercise.Attribute("Origin").Value == "User";	})
																						.ToList();

				foreach (XElement aUserExercise in aUserExercises)
				{
					RemoveExercise(aUserExercise);
				}
			}
			catch (Exception exc)
			{
				throw new GarbeLor("Removes user exercises from trainings failed.", exc);
			}
		}

		private	void	AddExercise(string theFilePath, string theOrigin)
		{
			// The entry is added even when loading failed, in which case it is the error entry
			// built below, and the studies in its folder are still loaded.
			myExercises.Add(GetExerciseSpecification(theFilePath, theOrigin));

			// Studies are tied to this exercise by its file path. If two exercise files share a
			// folder, each one loads that folder's study files again under its own path.
			AddExerciseStudys(new FileInfo(theFilePath).Directory, theOrigin, theFilePath);
		}

		private	XElement
						GetExerciseSpecification(string theFilePath, string theOrigin)
		{
			XDocument	anExerciseDocument		= null;

			try
			{
				anExerciseDocument				= XDocument.Load(theFilePath);
				// With a null handler, Validate throws on the first schema error, so invalid files
				// take the same path as unreadable ones.
				anExerciseDocument.Validate(Exercise.GetSchemaSet(), null);
			}
			catch (Exception exc)
			{
				// A replacement entry titled with the file name and carrying the exception message
				// under Errors, so a broken file still shows in the list without stopping the
				// scan.
				anExerciseDocument = new XDocument
				(
					new XElement("Exercise",
						new XElement("Title",  new FileInfo(theFilePath).Name),
						new XElement("Errors", new XElement("Error",  exc.Message))
					)
				);
			}

			// Both attributes are added on both paths, so every entry carries them for the removal
			// queries.
			anExerciseDocument.Root.Add
			(
				new XAttribute("Origin",				theOrigin),
				new XAttribute("DataFilePath",			theFilePath)
			);

			return anExerciseDocument.Root;
		}

		private	void	AddExerciseStudys(DirectoryInfo theExerciseDirectoryInfo, string theOrigin, string theExerciseFilePath)
		{
			foreach (FileInfo aFile in
					 theExerciseDirectoryInfo.GetFiles("Fallbeispiel--*.xml", SearchOption.TopDirectoryOnly))
			{
				MedicalRecordProvider.Instance.LoadStudyFileData(aFile.FullName, theOrigin, theExerciseFilePath);
			}
		}


		private	void	RemoveExercise(XElement theExercise)
		{
			// Studies are removed first, using the DataFilePath read from the element before the
			// element is detached.
			RemoveExerciseStudys(theExercise.Attribute("DataFilePath").Value);
			RemoveExerciseSpecification(theExercise);
		}

		private	void	RemoveExerciseStudys(string theExerciseFilePath)
		{
			// Only studies whose ContainerFilePath equals the exercise path exactly are matched;
			// the null check skips studies that have none. ToList below snapshots the matches
			// before each one is detached.
			var aExerciseStudys				= from	aStudy
																	 in		MedicalRecordProvider.Instance.StudysData.Elements("Fallbeispiel")
											  where	aStudy.Attribute("ContainerFilePath") != null
											  where	aStudy.Attribute("ContainerFilePath").Value == theExerciseFilePath
											  select aStudy;
			foreach (XElement aStudy in
					 aExerciseStudys.ToList())
			{
				aStudy.Remove();
			}
		}

		private	void	RemoveExerciseSpecification(XElement theExercise)
		{
			theExercise.Remove();
		}


		private	bool	ExerciseExists(string theFilePath)
		{
			if (myExercises.Elements("Exercise")
						   .Where(delegate(XElement aExercise) {	return aExercise.Attribute("DataFilePath").Value == theFilePath;})
						   .Count() == 1																	)
				return true;
			else
				return false;
		}
	}
}
