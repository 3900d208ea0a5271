/*
 * Provides WPF binding converters. One swaps the first two space-separated words of a title into
 * "second, first" form and back. The other inverts a boolean and treats a null source as false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorneNex.SymeLix
{
  [ValueConversion( typeof( string ), typeof( string ) )]
  class BodyItemTitleConverter : IValueConverter
  {
    public object Convert( object theValue, Type theTargetType, object theParameter, CultureInfo theCulture )
    {
      return Convert( ( string )theValue );
    }

    public object ConvertBack( object theValue, Type theTargetType, object theParameter, CultureInfo theCulture )
    {
      return ConvertBack( ( string )theValue );
    }

    /// <summary>
    /// "Heart Left" becomes "Left, Heart". A single word passes through unchanged, and words after
    /// the second are dropped.
    /// </summary>
    public static string Convert( string theTitle )
    {
      string[] aTokenArray = theTitle.Split( new char[] { ' ' } );

      if( aTokenArray.Length == 1 ) return theTitle;
      else return string.Format( "{0}, {1}", aTokenArray[ 1 ], aTokenArray[ 0 ] );
    }

    /// <summary>
    /// Splits on commas and trims only the second part, so "Left, Heart" becomes "Heart Left"
    /// again.
    /// </summary>
    public static string ConvertBack( string theTitle )
    {
      string[] aTokenArray = theTitle.Split( new char[] { ',' } );

      if( aTokenArray.Length == 1 ) return theTitle;
      else return string.Format( "{0} {1}", aTokenArray[ 1 ].Trim(), aTokenArray[ 0 ] );
    }
  }

  [ValueConversion( typeof( bool? ), typeof( bool ) )]
  public class BooleanObjectToNotBooleanConverter : IValueConverter
  {
    public object Convert( object theValue, Type theTargetType, object theParameter, CultureInfo theCulture )
    {
      // A null nullable shows as true, the inverse of false.
      if( theValue == null ) return true;
      else return !( ( bool? )theValue ).Value;
    }

    /// <summary>
    /// Unboxes directly, so a null value from the target throws.
    /// </summary>
    public object ConvertBack( object theValue, Type theTargetType, object theParameter, CultureInfo theCulture )
    {
      return !( bool )theValue;
    }
  }
}
