/*
 * Checks AutoMapper's two-way mappings between the service models and the MVC models, comparing
 * fields of mapped instances as tuples. The constructor resets the static Mapper and creates the
 * mappings again for each test. The Mapper collection keeps these tests from running beside the
 * importer tests, which reset the same mapper.
 */
using AutoMapper;
using MigrateOnTime.MVC;
using MigrateOnTime.MVC.Models;
using MigrateOnTime.OnTimeApi.Helpers;
using Xunit;
using Service = MigrateOnTime.OnTimeApi.Models;

namespace MigrateOnTime.Tests.MVC
{
    [Collection("Mapper")]
    public class AutoMapperConfigTests
    {
        public AutoMapperConfigTests()
        {
            // The static Mapper refuses a second Initialize in one process.
            Mapper.Reset();
            AutoMapperConfig.CreateMappings();
        }

        [Fact]
        public void ServiceModels_MapOntoTheMvcModels()
        {
            var project = Mapper.Map<Project>(new Service.Project
            {
                Id = 4,
                ExternalId = "P-1",
                Name = "Web",
                SubProjects = new[] { new Service.Project { ExternalId = "P-2", Name = "Api" } }
            });
            // ExternalId becomes Key, and Selected comes out true, on sub-projects as well.
            Assert.Equal(("P-1", "Web", true), (project.Key, project.Name, project.Selected));
            Assert.Equal(("P-2", true), (project.SubProjects[0].Key, project.SubProjects[0].Selected));

            var release = Mapper.Map<Release>(new Service.Release { ExternalId = "R-1", Name = "1.0" });
            Assert.Equal(("R-1", "1.0", true), (release.Key, release.Name, release.Selected));

            var user = Mapper.Map<User>(new Service.User { FirstName = "Ann", LastName = "Lee", Email = "ann@example.org", LoginId = "ann", IsActive = true });
            // Name is built from first name, last name and email, and ExistsOnTime comes out
            // false.
            Assert.Equal(("Ann Lee - ann@example.org", "ann", true, true, false), (user.Name, user.LoginId, user.IsActive, user.Selected, user.ExistsOnTime));

            var field = Mapper.Map<CustomFieldType>(new Service.CustomField { Id = 9, Name = "cf_9", Label = "Severity" });
            // Label becomes Name, and the service's own Name is not used.
            Assert.Equal((9, "Severity"), (field.Id, field.Name));

            var type = Mapper.Map<ItemType>(new Service.ItemType { Id = 7, Type = ItemTypeEnum.Feature });
            // The numeric Id becomes the string ExternalId, and the enum value's name becomes
            // LookupName.
            Assert.Equal(("7", "Feature"), (type.ExternalId, type.LookupName));
        }

        [Fact]
        public void MvcModels_MapBackOntoTheServiceModels()
        {
            var project = Mapper.Map<Service.Project>(new Project { Key = "P-1", Name = "Web" });
            Assert.Equal(("P-1", "Web"), (project.ExternalId, project.Name));

            var field = Mapper.Map<Service.CustomField>(new CustomFieldType { Id = 9, Name = "Severity" });
            Assert.Equal((9, "Severity"), (field.Id, field.Label));
        }
    }
}
