/*
 * Builds a query string from a dictionary and sets it on a UriBuilder, which is returned for
 * chaining.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MigrateOnTime.Utility.Extensions
{
    public static class UriBuilderExtensions
    {
        public static UriBuilder AddParameters(this UriBuilder uri, IDictionary<string, object> parameters = null)
        {
            // Replaces any existing query rather than appending to it. Keys are written as given
            // and only values are URL-encoded, so {"q":"a b"} gives q=a+b. A null dictionary
            // leaves the query unchanged.
            if (parameters != null)
                uri.Query = string.Join("&", parameters.Select(parameter => string.Format("{0}={1}", parameter.Key, HttpUtility.UrlEncode(parameter.Value.ToNullSafeString()))));

            return uri;
        }
    }
}
