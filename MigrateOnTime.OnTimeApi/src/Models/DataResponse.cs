namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The service wraps every successful answer in a data member.
    /// </summary>
    public class DataResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
