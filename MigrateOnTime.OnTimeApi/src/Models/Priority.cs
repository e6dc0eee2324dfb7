namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// An entry of the priority pick list.
    /// </summary>
    public class Priority : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
