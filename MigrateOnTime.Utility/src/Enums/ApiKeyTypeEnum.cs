/*
 * Marks an API key as either the private or the public kind.
 */
namespace MigrateOnTime.Utility.Enums
{
    public enum ApiKeyTypeEnum
    {
        Private,
        Public
    }
}
