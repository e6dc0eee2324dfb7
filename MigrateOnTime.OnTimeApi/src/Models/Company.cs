/*
 * Carries a customer's name, web address and contacts as JSON members, so a customer and its
 * contacts travel together in one record.
 */
namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A customer, with its contacts.
    /// </summary>
    public class Company : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("contacts")]
        public IEnumerable<Contact> Contacts { get; set; }
    }
}
