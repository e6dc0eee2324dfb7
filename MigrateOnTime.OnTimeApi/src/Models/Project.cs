namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A project, with its subprojects and the releases it may use.
    /// </summary>
    public class Project : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parent")]
        public Project Parent { get; set; }

        [JsonProperty("sub_projects")]
        public IEnumerable<Project> SubProjects { get; set; }

        [JsonProperty("releases")]
        public ReleaseAccess Releases { get; set; }
    }
}
