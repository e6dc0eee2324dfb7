using MigrateOnTime.OnTimeApi;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.OnTimeApi.Repository;
using Xunit;

namespace MigrateOnTime.Tests.OnTimeApi
{
    /// <summary>
    /// Mappings need no service: the priority, status, ... posts only record them.
    /// </summary>
    public class MappingTests
    {
        const string Url = "http://127.0.0.1:1";

        IRepository Repository(string kind)
        {
            return new InMemoryRepository();
        }

        [Theory]
        [InlineData("memory")]
        public void Mappings_AreStoredFoundDeleted_AndClearedByEndUpload(string kind)
        {
            var repository = Repository(kind);
            var onTime = new OnTime(repository) { Url = Url };

            onTime.PostStatuses(new[] { new Status { Id = 1, ExternalId = "new" }, new Status { Id = 3, ExternalId = "done" } });
            onTime.PostPriority(new Priority { Id = 2, ExternalId = "normal" });

            Assert.Equal(Url, repository.Key);
            Assert.Equal("done", repository.GetById(new Status { Id = 3 }).ExternalId);
            Assert.Equal(3, repository.GetByExternalId(new Status { ExternalId = "done" }).Id);
            onTime.DeleteStatus(new Status { Id = 3, ExternalId = "done" });
            Assert.Null(repository.GetByExternalId(new Status { ExternalId = "done" })?.Id);
            Assert.Equal(1, repository.GetByExternalId(new Status { ExternalId = "new" }).Id);

            onTime.EndUpload();

            Assert.Null(repository.GetByExternalId(new Status { ExternalId = "new" })?.Id);
            Assert.Null(repository.GetByExternalId(new Priority { ExternalId = "normal" })?.Id);
        }
    }
}
