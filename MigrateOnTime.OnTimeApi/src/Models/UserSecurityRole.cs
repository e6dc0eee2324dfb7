namespace MigrateOnTime.OnTimeApi.Models
{
    /// <summary>
    /// A user as the users list reads it when its security roles are wanted too.
    /// </summary>
    public class UserSecurityRole : User
    {
    }
}
