/*
 * Key-based storage: get, save, delete and existence check, each generic in T.
 */
namespace MigrateOnTime.Utility.Repository
{
    public interface IRepository
    {
        T Get<T>(string key);

        T Save<T>(string key, T data);

        bool Delete<T>(string key);

        bool Exists<T>(string key);
    }
}
