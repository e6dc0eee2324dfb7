namespace MigrateOnTime.OnTimeApi.Models
{
    using MigrateOnTime.OnTimeApi.Helpers;
    using Newtonsoft.Json;

    /// <summary>
    /// Maps a source item type id to the service's item kind.
    /// </summary>
    public class ItemType
    {
        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("type")]
        public ItemTypeEnum Type { get; set; }
    }
}
