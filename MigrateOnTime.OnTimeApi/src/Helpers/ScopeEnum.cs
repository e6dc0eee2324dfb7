namespace MigrateOnTime.OnTimeApi.Helpers
{
    /// <summary>
    /// Description holds the scope text sent with the token request. Values are single bits, so
    /// scopes combine with |, and a combined value sends each scope's text.
    /// </summary>
    [System.Flags]
    public enum ScopeEnum
    {
        [System.ComponentModel.Description("read")]
        ReadOnly,

        [System.ComponentModel.Description("read write")]
        ReadWrite,

        [System.ComponentModel.Description("data_read")]
        DataRead = 2,

        [System.ComponentModel.Description("data_write")]
        DataWrite = 4,

        [System.ComponentModel.Description("data_delete")]
        DataDelete = 8,

        [System.ComponentModel.Description("manage_planning")]
        ManagePlanning = 16,
    }
}
