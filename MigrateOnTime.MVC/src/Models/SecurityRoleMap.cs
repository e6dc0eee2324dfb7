/*
 * Holds an integer Id and a Name, the same shape as SecurityRole.
 */
namespace MigrateOnTime.MVC.Models
{
    public class SecurityRoleMap
    {
        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }

        #endregion Properties
    }
}
