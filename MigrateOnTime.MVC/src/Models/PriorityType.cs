/*
 * Priority option adding an external id and a lookup name to the inherited Id and Name.
 */
using MigrateOnTime.MVC.Helpers;

namespace MigrateOnTime.MVC.Models
{
    public class PriorityType : OptionsType
    {
        #region Properties

        public string ExternalId { get; set; }
        public string LookupName { get; set; }

        #endregion Properties
    }
}
