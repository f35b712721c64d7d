namespace VALSAFEN.Client.Core.Settings.Xml
{
    public class XmlFileNull : XmlFile
    {
        /// <summary>
        /// NullLogger gives the base constructor the non-null log it requires.
        /// </summary>
        public XmlFileNull() : base(new Operations.Logger.NullLogger())
        {
        }

        public override string FilePath
        {
            get { return string.Empty; }
        }

        public override T GetValue<T>(string elementName)
        {
            return default(T);
        }

        public override T GetValue<T>(params string[] elementNames)
        {
            return default(T);
        }

        public override void SetValue(string elementName, string newValue)
        {
        }

        public override void Save(string file)
        {
        }

    }
}
