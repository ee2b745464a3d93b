/*
 * Pairs a public Name, which ToString returns, with an internal DisplayName. Only the constructor
 * assigns either one, so both stay fixed for the object's lifetime.
 */
namespace Dalretro.Audio
{
    internal class DsName
    {
        string name;
        string displayName;

        internal DsName(string name, string displayName)
        {
            this.name = name;
            this.displayName = displayName;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        internal string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
