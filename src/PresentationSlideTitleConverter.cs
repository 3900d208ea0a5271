/*
 * Turns a fixed set of English presentation slide titles into German display text for WPF
 * bindings, and converts in one direction only.
 */
using System;
using System.Windows.Data;
using System.Globalization;


namespace TorneNex.SymeLix
{
  [ValueConversion(typeof(string), typeof(string))]
  public class PresentationSlideTitleConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object theTitle, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
    {
      // A value that is not a string throws InvalidCastException here. Null passes the cast and
      // then fails in GetSlideTitle.
      return GetSlideTitle((string)theTitle);
    }

    public object ConvertBack(object theTitle, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
    {
      // Always throws, so any binding that uses this converter must be one-way.
      throw new NotImplementedException($"Convert presentation slide title value '{(string)theTitle}' from german to english failed.");
    }

    #endregion

    #region public methods

    public static string GetSlideTitle(string theTitle)
    {
      // Matches are exact and case-sensitive, so "scene" or any unlisted title throws
      // ArgumentOutOfRangeException.
      if (theTitle == "Announcement") return "Meldung";
      else if (theTitle == "Scene") return "Situation";
      else if (theTitle == "Results") return "Befund";
      else if (theTitle == "Treatment") return "Maßnahmen";
      else if (theTitle == "Supplements") return "Anmerkungen";
      else if (theTitle == "Actors") return "Mimen";
      else if (theTitle == "Equipment") return "Material";
      else if (theTitle == "Cover") return "Deckblatt";
      else throw new ArgumentOutOfRangeException($"Convert presentation slide title value '{theTitle}' from english to german failed.");
    }

    #endregion
  }

}
