/*
 * Holds one draft's data file location plus its origin, scope and title strings. The path is kept
 * as a FileInfo, so the full path and the name both come from it.
 */
using System.IO;

namespace TorneNex.SymeLix
{
	internal class MedicalCaseDraft
	{
		private FileInfo myDataFilePath = null;
		private string myOrigin = null;
		private string myScope = null;
		private string myTitle = null;

		#region ---   Properties   ---

		public string DataFilePath
		{
			get
			{
				// This throws when no path is set, so check ExistsDataFile first. DataFileName has
				// the same rule.
				return myDataFilePath.FullName;
			}
			set
			{
				myDataFilePath = value == null ? null : new FileInfo(value);
			}
		}
		public string DataFileName
		{
			get
			{
				return myDataFilePath.Name;
			}
		}
		public bool ExistsDataFile
		{
			get
			{
				// This only reports whether a path was assigned. It does not check that the file
				// exists on disk.
				return myDataFilePath == null ? false : true;
			}
		}
		public string Origin
		{
			get
			{
				return myOrigin;
			}
			set
			{
				myOrigin = value;
			}
		}
		public string Scope
		{
			get
			{
				return myScope;
			}
			set
			{
				myScope = value;
			}
		}
		public string Title
		{
			get
			{
				return myTitle;
			}
			set
			{
				myTitle = value;
			}
		}

		#endregion
	}
}
