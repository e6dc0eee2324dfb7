namespace MigrateOnTime.OnTimeApi.Models
{
    using MigrateOnTime.Utility.Json;
    using Newtonsoft.Json;
    using System.IO;

    /// <summary>
    /// A file attached to an item. The file itself is posted as the raw body, so Data is
    /// never serialized.
    /// </summary>
    [JsonClass("data")]
    public class Attachment : BaseModel
    {
        [JsonProperty("file_name")]
        public string FileName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("item")]
        public Item Item { get; set; }

        [JsonIgnore]
        public Stream Data { get; set; }
    }
}
