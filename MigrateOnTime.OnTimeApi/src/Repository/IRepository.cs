/*
 * Contract for storing model Id and ExternalId pairs under a Key, backed by SQL tables or memory.
 */
namespace MigrateOnTime.OnTimeApi.Repository
{
    using MigrateOnTime.OnTimeApi.Models;

    public interface IRepository
    {
        string Key { get; set; }

        T Insert<T>(T model) where T : BaseModel;

        T GetById<T>(T model) where T : BaseModel;

        T GetByExternalId<T>(T model) where T : BaseModel;

        T DeleteById<T>(T model) where T : BaseModel;

        bool DeleteAll();
    }
}
