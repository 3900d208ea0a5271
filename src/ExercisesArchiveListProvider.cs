/*
 * Lists the exercise archive as Directory elements, one per subfolder of Archive\Übungen, in
 * sorted path order. Each carries File children for its top-level files whose names contain "--"
 * and whose extension starts with x and ends in ml. The list is built once in the constructor.
 * PoolItems and UsedItems split it by checking the file system on every read: an entry counts as
 * used when a folder of the same name exists under Data-Archive\Übungen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using TorneNex.SymeLix;


namespace TorneNex.SymeLix
{
	class ExercisesArchiveListProvider
	{
		/// <summary>
		/// Filled only by GetArchiveItems, which the constructor calls, so it is never null once an
		/// instance exists.
		/// </summary>
		private IList<XElement> myArchiveItems = null;


		public ExercisesArchiveListProvider()
		{
			this.GetArchiveItems();
		}

		
		#region public properties

		/// <summary>
		/// Each read builds a new list. At any one moment every archive directory falls into
		/// exactly one of PoolItems and UsedItems.
		/// </summary>
		public IList<XElement> PoolItems
		{
			get
			{
				List<XElement> tData = new List<XElement>();
				foreach (XElement tElement in this.myArchiveItems)
				{
					if (Directory.Exists(string.Format(@"Data-Archive\Übungen\{0}", tElement.Attribute("Name").Value))
						== false) tData.Add(tElement);
				}
				return tData;
			}
		}

		public IList<XElement> UsedItems
		{
			get
			{
				List<XElement> tData = new List<XElement>();
				foreach (XElement tElement in this.myArchiveItems)
				{
					if (Directory.Exists(string.Format(@"Data-Archive\Übungen\{0}", tElement.Attribute("Name").Value))
						== true) tData.Add(tElement);
				}
				return tData;
			}
		}		

		#endregion


		#region private methods

		/// <summary>
		/// A missing archive folder or any I/O error is wrapped in GarbeLor, which fails the
		/// constructor.
		/// </summary>
		private IList<XElement> GetArchiveItems()
		{
			try
			{
				this.myArchiveItems = new List<XElement>();
				var tDirectories = from aPath in Directory.GetDirectories(@"Archive\Übungen") orderby aPath select aPath;
				foreach (var tDirectory in tDirectories) { DirectoryInfo tDirectoryInfo = new DirectoryInfo(tDirectory);
					XElement tDirectoryData = new XElement("Directory", new XAttribute("Name", tDirectoryInfo.Name));
					var tFiles = from aPath in Directory.GetFiles(tDirectory, "*--*.x*ml", SearchOption.TopDirectoryOnly) orderby aPath select aPath;
					foreach (var tFile in tFiles) { FileInfo tFileInfo = new FileInfo(tFile);
						tDirectoryData.Add(new XElement("File", new XAttribute("Name", tFileInfo.Name)));
					}
					this.myArchiveItems.Add(tDirectoryData);
				}
				return this.myArchiveItems;
			}
			catch (Exception e)
			{
				throw new GarbeLor("Get exercises archive items failed.", e);
			}
		}
		#endregion		

	}
}
