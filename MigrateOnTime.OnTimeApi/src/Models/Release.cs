/*
 * Describes a release as JSON, nesting releases in a tree through Parent and SubReleases and
 * listing the projects that use it, which the example names by ExternalId only.
 */
namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A release, bound to the projects that use it.
    /// </summary>
    public class Release : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parent")]
        public Release Parent { get; set; }

        [JsonProperty("sub_releases")]
        public IEnumerable<Release> SubReleases { get; set; }

        [JsonProperty("associated_projects")]
        public IEnumerable<Project> AssociatedProjects { get; set; }
    }
}
