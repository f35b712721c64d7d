using Operations.Logger;

namespace DorbeVex.Common.Xml
{
    public class XmlFileNull : XmlFile
    {
        public XmlFileNull() : base(new NullLogger()) { }
        public override string FilePath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Every member that reads or writes the document is overridden, so the null document is
        /// never touched: reads give default(T) and writes are ignored, as for an empty file.
        /// </summary>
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
