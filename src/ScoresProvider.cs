/*
 * Loads the scores XML file once, when Instance is first accessed, and keeps its root element. It
 * then answers with the list of score titles or the source file path for a given title. A load
 * failure is thrown from the constructor, so Instance stays unset and the next access tries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix {
	/// <summary>
	/// XML data access
	/// </summary>
	public class ScoresProvider {
		// -- Singleton design pattern --

		private static ScoresProvider myInstance;
		private XElement myData = null;

		private ScoresProvider( ) {
			LoadData( );
		}

		public static ScoresProvider Instance {
			get {
				if( myInstance == null )
					myInstance = new ScoresProvider( );
				return myInstance;
			}
		}

		// -- Properties --

		public XElement ScoresData {
			get { return myData; }
		}

		public static string ScoresDataFilePath {
			// Built by concatenating onto the application root path, so that root is expected to
			// have no trailing separator.
			get { return PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Documents\Overviews\Scores.xml"; }
		}

		public IEnumerable<String> ScoreTitles {
			get {
				// Each Score must have a ScoreTitle child; the titles are copied into a list when
				// the property is read.
				return myData.Descendants( "Score" )
					.Select( aScore => aScore.Element( "ScoreTitle" ).Value ).ToList( );
			}
		}

		// -- Public methods --

		public string GetScoreSourceFilePath( String theScoreTitle ) {
			string aScoreSourceFilePath;
			try {
				// Single requires exactly one Score with this title; a missing title or duplicate
				// titles throw and are wrapped below.
				aScoreSourceFilePath = myData
					.Descendants( "Score" )
					.Where( aScore => aScore.Element( "ScoreTitle" ).Value == theScoreTitle )
					.Select( aScore => aScore.Element( "SourceFilePath" ).Value ).Single( );
			} catch( Exception e ) {
				throw new GarbeLor( String.Format( "Get score file path from score title '{0}' failed.", theScoreTitle ), e );
			}
			return aScoreSourceFilePath;
		}

		// -- Private methods --

		private void LoadData( ) {
				try {
				myData = XElement.Load( ScoresDataFilePath );
			} catch( Exception e ) {
				throw new GarbeLor( String.Format( "Load score data file '{0}' failed.", new System.IO.FileInfo( ScoresDataFilePath ) ), e );
			}
		}
	}
}
