namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// An entry of the status pick list.
    /// </summary>
    public class Status : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
