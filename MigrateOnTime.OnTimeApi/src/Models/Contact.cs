/*
 * Holds one customer contact as the service's JSON: names, email, phone, whether it may sign in, a
 * status string and the customer it belongs to. Id and ExternalId come from BaseModel.
 */
namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// A contact of a customer.
    /// </summary>
    public class Contact : BaseModel
    {
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("can_login")]
        public bool CanLogin { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("customer")]
        public Company Customer { get; set; }
    }
}
