using System;

namespace TorneNex.SymeLix
{
    public class CopyRight
    {
        private string myType = null;
        private string myEntitledPerson = null;
        private string myCreationYear = null;
        private string myLicense = null;
        private string myRemarks = null;


        public CopyRight(string theCopyRight)
        {
            SplitCopyRight(theCopyRight);
        }


        private CopyRight()
        {
        }


        public string Type
        {
            get { return myType; }
        }

        public string EntitledPerson
        {
            get { return myEntitledPerson; }
        }

        public string CreationYear
        {
            get { return myCreationYear; }
        }

        public string License
        {
            get { return myLicense; }
        }

        public string Remarks
        {
            get { return myRemarks; }
        }


        private void SplitCopyRight(string theCopyRight)
        {
            // The exact text "xx" leaves every part null without error.
            if (theCopyRight == "xx")
                return;

            try
            {
                var aParts = theCopyRight.Split(';');

                // Remarks are kept only with exactly one semicolon. With more, as in "a;b;c",
                // remarks stay null and only the text before the first semicolon is parsed
                // further.
                if (aParts.Length == 2)
                    myRemarks = aParts[1].Trim();

                aParts = aParts[0].Split(',');

                myType = aParts[0].Trim();
                // A text without a comma throws IndexOutOfRangeException here, and the catch wraps
                // it.
                myEntitledPerson = aParts[1].Trim();

                // Example: "Photo, Someone, CC" has three parts and sets only the license. "Photo,
                // Someone, 2010, CC" has four parts and also sets the year. Two parts or five or
                // more are rejected.
                if (aParts.Length == 3)
                {
                    myLicense = aParts[2].Trim();
                }
                else if (aParts.Length == 4)
                {
                    myCreationYear = aParts[2].Trim();
                    myLicense = aParts[3].Trim();
                }
                else
                {
                    throw new ArgumentException("Format is not 'type, entitled-person, [creation-year,] license[; remarks]'");
                }
            }
            catch (Exception e)
            {
                // A null text throws at Split and is wrapped here as well.
                throw new GarbeLor(string.Format("Split copy right '{0}' failed.", theCopyRight), e);
            }
        }
    }
}
