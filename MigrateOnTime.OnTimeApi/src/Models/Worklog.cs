namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Work logged by a user against an item.
    /// </summary>
    public class Worklog : BaseModel
    {
        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("item")]
        public Item Item { get; set; }
    }
}
