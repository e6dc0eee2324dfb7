/*
 * Item type option; LookupName is computed from Type rather than stored.
 */
using MigrateOnTime.MVC.Helpers;
using MigrateOnTime.OnTimeApi.Helpers;
using System;

namespace MigrateOnTime.MVC.Models
{
    public class ItemType : OptionsType
    {
        #region Properties

        public string ExternalId { get; set; }
        public ItemTypeEnum Type { get; set; }
        /// <summary>
        /// Name of the enum member for Type; Enum.GetName gives null for an undefined value.
        /// </summary>
        public string LookupName { get { return Enum.GetName(typeof(ItemTypeEnum), Type); } }

        #endregion Properties
    }
}
