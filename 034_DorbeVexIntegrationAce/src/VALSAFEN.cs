namespace DorbeVex.Integration.Ace
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the ACE wrapper's texts (VALSAFEN.resx).
    /// </summary>
    public class VALSAFEN
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("DorbeVex.Integration.Ace.VALSAFEN", typeof(VALSAFEN).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string Uncompressing_File_Successful
        {
            get { return ResourceManager.GetString("Uncompressing_File_Successful", Culture); }
        }

        public static string Uncompressing_File_Error
        {
            get { return ResourceManager.GetString("Uncompressing_File_Error", Culture); }
        }
    }
}
