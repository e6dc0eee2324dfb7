namespace MigrateOnTime.OnTimeApi.Models
{
    /// <summary>
    /// Outcome of one post: a new model is successful until a failed post replaces it.
    /// </summary>
    public class Result
    {
        public bool Successful { get; set; }

        public string ErrorMessage { get; set; }
    }
}
