/*
 * Base option shape: a nullable Id and a Name, which OptionsControl binds as value and display.
 */
namespace MigrateOnTime.MVC.Helpers
{
    public class OptionsType
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }
}
