/*
 * A security role identified by an integer Id, with a display Name.
 */
namespace MigrateOnTime.MVC.Models
{
    public class SecurityRole
    {
        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }

        #endregion Properties
    }
}
