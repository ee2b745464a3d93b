/*
 * Holds a name and a value fixed at construction, read back through methods rather than
 * properties. ToString returns the name, so list controls display it.
 */
#region Using Directives


#endregion

namespace About {
    internal class NamePair {
        #region Fields

        private string name;
        private string value;

        #endregion

        #region Constructors

        internal NamePair(string name, string value) {
            this.name = name;
            this.value = value;
        }

        #endregion

        #region Public Properties

        public string Name() {
            return this.name;
        }

        internal string Value() {
            return this.value;
        }

        #endregion

        #region Public Methods

        public override string ToString() {
            return this.name;
        }

        #endregion
    }
}
