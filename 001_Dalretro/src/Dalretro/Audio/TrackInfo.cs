/*
 * A mutable holder for a track's title and extra data. Each field can be set through a constructor
 * or its property, and anything unset stays null.
 */
#region Using Directives


#endregion

namespace Dalretro.Audio {
    // Represents the titles of the audio streams
    public class TrackInfo {
        public string ExtendedData {
            get {
                return this.extendedData;
            }
            set {
                this.extendedData = value;
            }
        }
        public string Title {
            get {
                return this.title;
            }
            set {
                this.title = value;
            }
        }

        private string title;
        private string extendedData;

        public TrackInfo() {
        }

        public TrackInfo(string title) {
            this.title = title;
        }

        /// <summary>
        /// Chains to the title constructor, then sets the extended data.
        /// </summary>
        public TrackInfo(string title, string extendedData)
            : this(title) {
            this.extendedData = extendedData;
        }
    }
}
