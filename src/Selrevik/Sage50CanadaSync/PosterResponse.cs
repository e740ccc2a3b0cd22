using System.Collections.Generic;

namespace Selrevik.Sage50CanadaSync
{
    /// <summary>
    /// The messages collected while one record is looked up or posted through the SDK.
    /// </summary>
    public class PosterResponse
    {
        public List<string> Messages { get; } = new List<string>();
    }
}
