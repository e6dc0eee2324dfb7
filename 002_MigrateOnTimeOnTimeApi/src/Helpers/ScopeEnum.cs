namespace MigrateOnTime.OnTimeApi.Helpers
{
    /// <summary>
    /// Description holds the scope text sent with the token request.
    /// </summary>
    public enum ScopeEnum
    {
        [System.ComponentModel.Description("read")]
        ReadOnly,

        [System.ComponentModel.Description("read write")]
        ReadWrite,
    }
}
