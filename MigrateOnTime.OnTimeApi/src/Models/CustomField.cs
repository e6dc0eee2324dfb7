namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// A custom field: Name is the key an item's value is sent under, Label what users see.
    /// </summary>
    public class CustomField : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
    }
}
