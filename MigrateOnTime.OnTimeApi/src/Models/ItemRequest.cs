namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Body of an item post: the service takes the item under an item member.
    /// </summary>
    public class ItemRequest
    {
        [JsonProperty("item")]
        public Item Item { get; set; }
    }
}
