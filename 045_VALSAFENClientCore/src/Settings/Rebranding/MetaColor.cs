/*
 * Wraps one name string, set by the constructor, unchecked for null, and read-only afterwards.
 */
namespace VALSAFEN.Client.Core.Settings.Rebranding
{
    public class MetaColor
    {
        public string Name { get; }

        public MetaColor(string name)
        {
            Name = name;
        }
    }
}
