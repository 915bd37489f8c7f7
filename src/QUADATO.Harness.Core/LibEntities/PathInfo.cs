namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// A leading path of a library part: its identifier and the identifiers of its start and end points.
    /// </summary>
    public class PathInfo
    {
        /// <summary>Creates the path information.</summary>
        public PathInfo(string id, string startPointId, string endPointId)
        {
            ID = id;
            StartPointID = startPointId;
            EndPointID = endPointId;
        }

        /// <summary>Identifier of the path.</summary>
        public string ID { get; private set; }

        /// <summary>Identifier of the start point.</summary>
        public string StartPointID { get; private set; }

        /// <summary>Identifier of the end point.</summary>
        public string EndPointID { get; private set; }
    }
}
