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
        /// The path overload of GetValue and SetValue are not overridden and would dereference the
        /// null document.
        /// </summary>
        public override T GetValue<T>(string elementName)
        {
            return default(T);
        }

        public override void Save(string file)
        {

        }
    }
}
