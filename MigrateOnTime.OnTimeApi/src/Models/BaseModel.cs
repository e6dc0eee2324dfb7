namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Common part of every record: the service Id, and the client's own ExternalId and Result,
    /// which are never sent.
    /// </summary>
    public class BaseModel
    {
        public BaseModel()
        {
            Result = new Result { Successful = true };
        }

        [JsonProperty("id")]
        public int? Id { get; set; }

        /// <summary>
        /// The source system's id; it keys the id mappings.
        /// </summary>
        [JsonIgnore]
        public string ExternalId { get; set; }

        /// <summary>
        /// Successful unless a post failed, so records read back from the service count as loaded.
        /// </summary>
        [JsonIgnore]
        public Result Result { get; set; }
    }
}
