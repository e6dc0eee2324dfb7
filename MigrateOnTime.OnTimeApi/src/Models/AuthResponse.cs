namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Answer of the OAuth token call.
    /// </summary>
    public class AuthResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
