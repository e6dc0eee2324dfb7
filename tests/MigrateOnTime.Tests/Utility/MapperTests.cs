/*
 * Tests the multi-source AutoMapperExtensions.Map and IgnoreAllUnmapped against AutoMapper's
 * static Mapper. Each test resets and re-initializes that global configuration. The shared
 * collection keeps the tests that touch it from running side by side.
 */
using AutoMapper;
using MigrateOnTime.Utility.Extensions;
using Xunit;

namespace MigrateOnTime.Tests.Utility
{
    /// <summary>
    /// U3: the multi-source map and IgnoreAllUnmapped, through the static AutoMapper configuration.
    /// </summary>
    [Collection("Mapper")]
    public class MapperTests
    {
        public class Row
        {
            public string A { get; set; }

            public string B { get; set; }
        }

        public class Extra
        {
            public string B { get; set; }

            public string C { get; set; }
        }

        public class Target
        {
            public string A { get; set; }

            public string B { get; set; }

            public string C { get; set; }
        }

        [Fact]
        public void Map_OverlaysLaterSourcesOnFirst()
        {
            // The configuration is static, so the other test's maps would otherwise still be in
            // place.
            Mapper.Reset();
            Mapper.Initialize(cfg =>
            {
                cfg.CreateMap<Row, Target>();
                cfg.CreateMap<Extra, Target>();
            });

            // Row fills A and B with "row". Extra then overwrites B and sets C with "extra". A
            // keeps "row" because Extra has no A.
            var target = AutoMapperExtensions.Map<Target>(new Row { A = "row", B = "row" }, new Extra { B = "extra", C = "extra" });

            Assert.Equal("row", target.A);
            Assert.Equal("extra", target.B);
            Assert.Equal("extra", target.C);
            // With no sources, Map returns null rather than an empty Target.
            Assert.Null(AutoMapperExtensions.Map<Target>());
        }

        [Fact]
        public void IgnoreAllUnmapped_MapsOnlyMembersConfiguredAfterIt()
        {
            Mapper.Reset();
            // IgnoreAllUnmapped marks every Target member as ignored, and the ForMember after it
            // maps C again. So B stays null even though Extra has a B.
            Mapper.Initialize(cfg => cfg.CreateMap<Extra, Target>().IgnoreAllUnmapped().ForMember(d => d.C, o => o.MapFrom(s => s.C)));

            var target = Mapper.Map<Target>(new Extra { B = "extra", C = "extra" });

            Assert.Null(target.B);
            Assert.Equal("extra", target.C);
        }
    }
}
