using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.Appointments {
    /// <summary>
    /// Represents VTIMEZONE component.
    /// </summary>
    [Serializable]
    public class VTimeZone : BasePdiEntity {
        /// <summary>
        /// Gets or sets timezone identifier, like CET
        /// </summary>
        public string TimeZoneId { get; set; }

        /// <summary>
        /// Gets the standard time offsets.
        /// </summary>
        public List<StandardOffset> Standard { get; private set; }

        /// <summary>
        /// Gets the daylight saving time offsets.
        /// </summary>
        public List<DaylightOffset> Daylight { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VTimeZone" /> class.
        /// </summary>
        public VTimeZone() : base( "VTIMEZONE" ) {
            // A fresh id is generated so an unparsed zone is never left without one; parsing or
            // copying replaces it.
            TimeZoneId = Guid.NewGuid().ToString();
            Standard = new List<StandardOffset>();
            Daylight = new List<DaylightOffset>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VTimeZone"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        internal VTimeZone( VTimeZone source ) : this() {
            // The offsets are deep-copied so the new zone does not share offset objects with the
            // source.
            TimeZoneId = source.TimeZoneId;

            source.Standard.ForEach(
                x => {
                    Standard.Add( new StandardOffset( x ) );
                } );

            source.Daylight.ForEach(
                x => {
                    Daylight.Add( new DaylightOffset( x ) );
                } );
        }

        /// <summary>
        /// Renders the content.
        /// </summary>
        /// <param name="writer">The writer.</param>
        internal override void RenderContent( List<string> writer ) {
            // The zone's own TZID header is written first, then all STANDARD blocks, then all
            // DAYLIGHT blocks.
            base.RenderContent( writer );
            Standard.ForEach(
                offset => offset.RenderOn( writer )
            );
            Daylight.ForEach(
                offset => offset.RenderOn( writer )
            );
        }

        /// <summary>
        /// Renders elements to the specified list of pdi headers.
        /// </summary>
        /// <param name="headers">The pdi headers.</param>
        internal override void RenderOn( List<PdiHeader> headers ) {
            headers.Add( new PdiHeader( "TZID", TimeZoneId ) );
        }

        /// <summary>
        /// Internals the parse.
        /// </summary>
        /// <param name="headers">The headers.</param>
        internal override void ParseInternal( List<PdiHeader> headers ) {
            var pdiHeaders = new PdiHeaderListWrapper( headers );

            TimeZoneId = pdiHeaders.GetValue( "TZID" );

            // Existing offsets are cleared before the nested blocks are read, so parsing again
            // does not duplicate them.
            ParseStandard( pdiHeaders );
            ParseDaylight( pdiHeaders );
        }

        private void ParseStandard( PdiHeaderListWrapper pdiHeaders ) {
            Standard.Clear();

            List<List<PdiHeader>> tuzzs = pdiHeaders.Extract( "STANDARD" );

            foreach ( List<PdiHeader> list in tuzzs ) {
                var os = new StandardOffset();
                os.Parse( list );
                Standard.Add( os );
            }
        }

        private void ParseDaylight( PdiHeaderListWrapper pdiHeaders ) {
            Daylight.Clear();

            List<List<PdiHeader>> tuzzs = pdiHeaders.Extract( "DAYLIGHT" );

            foreach ( List<PdiHeader> list in tuzzs ) {
                var os = new DaylightOffset();
                os.Parse( list );
                Daylight.Add( os );
            }
        }
    }
}
