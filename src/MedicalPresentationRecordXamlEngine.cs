/*
 * Resolves a presentation identifier against a medical record into a XAML XElement, and wraps any
 * failure in a GarbeLor that names the identifier.
 */
using System;


using System.Xml.Linq;
using System.Xml.XPath;

namespace TorneNex.SymeLix
{
    class MedicalPresentationRecordXamlEngine
    {
        public static XElement GetPresentationXamlXElement(string thePresentationIdentifier, XElement theMedicalRecord)
        {
            try
            {
                // The identifier must hold exactly one "##": "a##b" passes "b" on, while "a##b##c"
                // or "ab" is rejected.
                var anElements = thePresentationIdentifier.Split(new string[] { "##" }, StringSplitOptions.None);
                if (anElements.Length != 2)
                    throw new ArgumentOutOfRangeException();

                return XElement.Parse(
                    DocumentTransformer.GetPresentationXamlStringWriter(anElements[1], theMedicalRecord).ToString()
                    );
            }
            catch (Exception anException)
            {
                // This also covers the length check above and a null identifier, and it keeps the
                // cause as the inner exception.
                throw new GarbeLor(string.Format("Navigate Uniform Presentation Identifier '{0}' failed.", thePresentationIdentifier), anException);
            }
        }
    }
}
