/*
 * A user keyed by LoginId, with a display name and three flags: IsActive, Selected and
 * ExistsOnTime.
 */
namespace MigrateOnTime.MVC.Models
{
    public class User
    {
        #region Properties

        public string LoginId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool Selected { get; set; }
        public bool ExistsOnTime { get; set; }

        #endregion Properties
    }
}
