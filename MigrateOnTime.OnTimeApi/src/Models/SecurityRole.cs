namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// A security role of the service.
    /// </summary>
    public class SecurityRole : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
