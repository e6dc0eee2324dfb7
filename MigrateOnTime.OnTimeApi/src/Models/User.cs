/*
 * Maps a service user to its JSON members: names, email, login, password, active flag and security
 * roles. IsActive is a plain bool, so a user built without setting it holds false.
 */
namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A user of the service, with the security roles it is given.
    /// </summary>
    public class User : BaseModel
    {
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("login_id")]
        public string LoginId { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("security_roles")]
        public IEnumerable<SecurityRole> SecurityRoles { get; set; }
    }
}
