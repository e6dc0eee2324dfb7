/*
 * A project keyed by a string, with a selection flag and child projects in SubProjects, so
 * projects form a tree.
 */
using System.Collections.Generic;

namespace MigrateOnTime.MVC.Models
{
    public class Project
    {
        #region Properties

        public string Key { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }
        public IList<Project> SubProjects { get; set; }

        #endregion Properties
    }
}
