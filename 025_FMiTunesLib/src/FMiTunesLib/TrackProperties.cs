/*
 * Holds the name, location, duration and size that iTunesProcessor.getTrackProperties copies from
 * a library track. Each is a plain read-write property over a private field, with no checks.
 */
namespace FMiTunesLib
{
    public class TrackProperties
    {
        private string name_field;
        private string location_field;
        /// <summary>
        /// Duration and Size take the track's integer Duration and Size unchanged, in whatever
        /// units the player reports.
        /// </summary>
        private int duration_field;
        private int size_field;

        public string Name
        {
            get
            {
                return this.name_field;
            }
            set
            {
                this.name_field = value;
            }
        }

        public string Location
        {
            get
            {
                return this.location_field;
            }
            set
            {
                this.location_field = value;
            }
        }

        public int Duration
        {
            get
            {
                return this.duration_field;
            }
            set
            {
                this.duration_field = value;
            }
        }

        public int Size
        {
            get
            {
                return this.size_field;
            }
            set
            {
                this.size_field = value;
            }
        }

    }
}
