/*
 * Holds connection settings, with Display names as field labels and MigrationCode as the only
 * required field. GetData prefills the settings from a stored object when the controller has one.
 */
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility.Enums;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace MigrateOnTime.MVC.ViewModels
{
    public class ConnectViewModel
    {
        #region Properties

        [Display(Name = "User Name")]
        public string UserName { get; set; }

        [Display(Name = "Password")]
        public string Password { get; set; }

        [Display(Name = "Base Url")]
        public virtual string BaseUrl { get; set; }

        [Display(Name = "Client Id")]
        public string ClientId { get; set; }

        [Display(Name = "Client Secret")]
        public string ClientSecret { get; set; }

        [Display(Name = "Migration Code")]
        [Required]
        public string MigrationCode { get; set; }

        /// <summary>
        /// Code, Error and RedirectUrl are left out when Json.NET serializes this model; the other
        /// properties, KeyType included, are written.
        /// </summary>
        [JsonIgnore]
        public string Code { get; set; }

        [JsonIgnore]
        public string Error { get; set; }

        [JsonIgnore]
        public string RedirectUrl { get; set; }

        public ApiKeyTypeEnum KeyType { get; set; }

        #endregion Properties

        #region Static Methods

        /// <summary>
        /// Looks up the object stored under "ontimeproxy" and copies its user name, URL, client id
        /// and client secret; Password, MigrationCode and KeyType stay at their defaults.
        /// </summary>
        public static ConnectViewModel GetData(IDataController controller)
        {
            var onTime = controller.Get<OnTimeApi.OnTime>("ontimeproxy");

            if (onTime != null)
            {
                return new ConnectViewModel
                {
                    UserName = onTime.UserName,
                    BaseUrl = onTime.Url,
                    ClientId = onTime.ClientId,
                    ClientSecret = onTime.ClientSecret
                };
            }

            // When nothing is stored, the caller gets an empty model rather than null.
            return new ConnectViewModel();
        }

        #endregion Static Methods
    }
}
