namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Which releases a project may use: those of its parent, or the bound ones.
    /// </summary>
    public class ReleaseAccess
    {
        [JsonProperty("inherits")]
        public bool Inherits { get; set; }

        [JsonProperty("bound_releases")]
        public IEnumerable<Release> BoundReleases { get; set; }
    }
}
