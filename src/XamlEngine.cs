/*
 * Holds the WPF presentation and XAML namespaces as static values and builds two fixed pieces of
 * markup for drawings: an empty geometry string and a container element.
 */
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
	/// <summary>
	/// Provides easy access to the XName representing the WPF namespace.
	/// </summary>
	public class XamlEngine
	{
		#region Namespaces

		static private XNamespace myNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		static private XNamespace myXNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

		#endregion Namespaces


		#region Structure


		#region Constants

			/// <summary>
			/// Builds a new string on each call, putting the WPF namespace in as the default xmlns.
			/// </summary>
			public string EmptyGeometry
			{
				get
				{
					return string.Format("<GeometryGroup xmlns='{0}' />", WpfNamespace);
				}
			}

		#endregion Constants

		/// <summary>
		/// Each get returns a new element with no namespace.
		/// </summary>
		public XElement DrawingContainer
		{
			get
			{
				return new XElement("Drawing",
					new XAttribute("Format", "Microsoft Windows Presentation Framework (WPF) 2D Graphics (XAML)"));
			}
		}

		public static XNamespace WpfNamespace
		{
			get
			{
				return myNamespace;
			}
		}

		public static XNamespace XNamespace
		{
			get
			{
				return myXNamespace;
			}
		}

		#endregion Structure
	}
}
