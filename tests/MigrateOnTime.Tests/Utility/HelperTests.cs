/*
 * Checks the helper extensions directly on literal inputs: deserialization at a JsonClass path,
 * enum descriptions, first and last names, UTF-8 base64, dictionary Append and UriBuilder query
 * parameters. The tests share no state.
 */
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.Utility.Enums;
using MigrateOnTime.Utility.Extensions;
using MigrateOnTime.Utility.Json;
using System;
using System.Collections.Generic;
using Xunit;

namespace MigrateOnTime.Tests.Utility
{
    /// <summary>
    /// U3: JSON path, enum descriptions, names, base64, dictionaries and query strings.
    /// </summary>
    public class HelperTests
    {
        /// <summary>
        /// The dotted path tells DeserializeToJson which nested object to read, here the "user"
        /// object inside "data".
        /// </summary>
        [JsonClass("data.user")]
        public class NestedUser
        {
            public string Name { get; set; }
        }

        [Fact]
        public void DeserializeToJson_ReadsObjectAtJsonClassPath()
        {
            // "data" leads to "user", whose Name "Ann" fills the class. In the second case "user"
            // is absent, and the lookup fails with NullReferenceException rather than returning
            // null.
            Assert.Equal("Ann", "{\"data\":{\"user\":{\"Name\":\"Ann\"}}}".DeserializeToJson<NestedUser>().Name);
            // A missing path segment leaves nothing to read.
            Assert.Throws<NullReferenceException>(() => "{\"data\":{}}".DeserializeToJson<NestedUser>());
        }

        [Theory]
        [InlineData(ScopeEnum.ReadWrite, "read write")]
        [InlineData(ScopeEnum.DataRead | ScopeEnum.DataWrite | ScopeEnum.DataDelete, "data_read data_write data_delete")]
        [InlineData(ApiKeyTypeEnum.Public, "Public")]
        public void GetDescription_GivesDescriptionFlagsOrName(Enum value, string expected)
        {
            // ReadWrite has its own description, "read write". A combined value joins each set
            // flag's description with a space. Public has no description, so its name is used.
            Assert.Equal(expected, value.GetDescription());
        }

        /// <summary>
        /// The first name is always the first word. The last name is the last word, or the
        /// bracketed part kept whole with its brackets, and a single word gives an empty last name.
        /// </summary>
        [Theory]
        [InlineData("Ann Lee", "Lee")]
        [InlineData("Ann May Lee", "Lee")]
        [InlineData("Ann", "")]
        [InlineData("Ann [Van Dyke]", "[Van Dyke]")]
        [InlineData("Ann May [Van Dyke]", "[Van Dyke]")]
        public void ParseLastName_TakesBracketedPartAsOneName(string name, string expected)
        {
            Assert.Equal("Ann", name.ParseFirstName());
            Assert.Equal(expected, name.ParseLastName());
        }

        [Fact]
        public void Base64_RoundTripsAsUtf8()
        {
            Assert.Equal("QW5uOmxlZQ==", "Ann:lee".EncodeBase64());
            Assert.Equal("Ann:lee", "QW5uOmxlZQ==".DecodeFrom64());
            // "é" takes two bytes in UTF-8, so the round trip shows that both directions use
            // UTF-8.
            Assert.Equal("René", "René".EncodeBase64().DecodeFrom64());
        }

        [Fact]
        public void Append_StopsAtDuplicateKey()
        {
            var target = new Dictionary<string, object> { { "b", 1 } };
            var added = new Dictionary<string, object> { { "a", 2 }, { "b", 3 } };

            // Entries are added in order: "a" goes in, then "b" collides and throws. The added "a"
            // stays and the existing "b" keeps 1, so nothing is rolled back.
            Assert.Throws<ArgumentException>(() => target.Append(added));
            Assert.Equal(2, target["a"]);
            Assert.Equal(1, target["b"]);
        }

        [Fact]
        public void AddParameters_EncodesValuesAndWritesNullAsEmpty()
        {
            var uri = new UriBuilder("http://127.0.0.1/api/v5/users").AddParameters(
                new Dictionary<string, object> { { "name", "Ann Lee" }, { "page", 2 }, { "filter", null } });

            // The space becomes "+", the int is written as "2", and the null value still appears
            // as "filter=" with an empty value.
            Assert.Equal("?name=Ann+Lee&page=2&filter=", uri.Query);
        }
    }
}
