/*
 * Lists the item categories, each with a Description attribute holding its display text. Every
 * value is an explicit negative constant, and Ignore is a member alongside the categories.
 */
namespace MigrateOnTime.OnTimeApi.Helpers
{
    using System.Threading.Tasks;

    public enum ItemTypeEnum
    {
        [System.ComponentModel.Description("Not Assigned")]
        NotAssigned = -99999,

        [System.ComponentModel.Description("Defects")]
        Defect = -99990,

        [System.ComponentModel.Description("Features")]
        Feature = -99909,

        [System.ComponentModel.Description("Incidents")]
        Incident = -99099,

        [System.ComponentModel.Description("Tasks")]
        Task = -90999,

        [System.ComponentModel.Description("Ignore")]
        Ignore = -9999,
    }
}
