using System.Collections.Generic;
using MigrateOnTime.MVC.Models;

namespace MigrateOnTime.MVC.Example.Models
{
    /// <summary>
    /// Source priorities, each holding the Id of the target priority it maps onto.
    /// </summary>
    public class PriorityMapping
    {
        public List<PriorityType> Sources { get; set; }
        public List<PriorityType> Targets { get; set; }
    }
}
