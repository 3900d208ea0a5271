/*
 * Loads one XML document of location image data from a fixed relative path when Instance is first
 * read, then hands that same document to every caller. Load errors are wrapped in GarbeLor with
 * the file's full path. A static helper takes the file name out of an identifier of the form
 * "x::name".
 */
using System;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
	public class LocationImagesProvider
	{
		private static LocationImagesProvider myInstance = null;

		private static readonly string myDataFilePath = "Data\\Images\\LocationImages.xml";
		private XElement myData = null;

		#region ---   Constructor   ---

		LocationImagesProvider()
		{
			LoadData();
		}

		#endregion

		#region ---   Properties   ---

		public static LocationImagesProvider Instance
		{
			get
			{
				// The first read creates the instance and loads the file. If the load throws,
				// myInstance stays null, so the next read tries again.
				if (myInstance == null)
					myInstance = new LocationImagesProvider();
				return myInstance;
			}
		}

		public XElement LocationImagesData
		{
			get
			{
				return myData;
			}
		}

		public string LocationImagesDataFilePath
		{
			get
			{
				return myDataFilePath;
			}
		}

		#endregion

		#region ---   Methods   ---

		public static string GetFileNameByUniformLocationImageIdentifier(string theUniformLocationImageIdentifier)
		{
			try
			{
				// For "a::pic.png" this returns "pic.png", and for "a::b::c" it returns "b". If
				// there is no "::", index 1 is out of range. A null input throws too. Both cases
				// are rethrown as GarbeLor.
				return theUniformLocationImageIdentifier.Split(new string[] { "::" }, StringSplitOptions.None)[1];
			}
			catch (Exception e)
			{
				throw new GarbeLor(string.Format("Get file name from uniform location image odentifier '{0}' failed.", theUniformLocationImageIdentifier), e);
			}
		}

		#endregion

		#region ---   Helpers   ---

		void LoadData()
		{
			try
			{
				myData = XElement.Load(myDataFilePath);
			}
			catch (Exception e)
			{
				throw new GarbeLor(string.Format("Load LocationImages data file '{0}' failed.", new System.IO.FileInfo(myDataFilePath)), e);
			}
		}

		#endregion
	}
}
