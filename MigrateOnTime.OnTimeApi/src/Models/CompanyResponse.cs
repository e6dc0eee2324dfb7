namespace MigrateOnTime.OnTimeApi.Models
{
    /// <summary>
    /// A customer as the service answers a customer post, with the contacts it created.
    /// </summary>
    public class CompanyResponse : Company
    {
    }
}
