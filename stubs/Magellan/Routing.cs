// Stand-in for the Magellan framework, which no package registry here serves, written from its
// callers in the importer: routes such as "{controller}/{action}/{id}" with defaults, read from a
// navigation path. No WPF here.
using System;
using System.Collections.Generic;
using System.Linq;
using Magellan.Framework;
using Magellan.Routing;

namespace Magellan
{
    public class ControllerRouteCatalog
    {
        private readonly IList<KeyValuePair<string[], IDictionary<string, object>>> routes = new List<KeyValuePair<string[], IDictionary<string, object>>>();

        public ControllerRouteCatalog(ControllerFactory controllerFactory)
        {
            ControllerFactory = controllerFactory;
        }

        /// <summary>
        /// Makes and runs the controllers the routes name.
        /// </summary>
        public ControllerFactory ControllerFactory { get; private set; }

        /// <summary>
        /// The defaults are an anonymous object, e.g. new { controller = "Home", id =
        /// UrlParameter.Optional }.
        /// </summary>
        public void MapRoute(string pattern, object defaults)
        {
            var values = defaults.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(defaults), StringComparer.OrdinalIgnoreCase);
            routes.Add(new KeyValuePair<string[], IDictionary<string, object>>(pattern.Split('/'), values));
        }

        /// <summary>
        /// The values of the first route the path fits. A path segment fills its {name}; a missing
        /// one takes the default, and an optional default leaves the name out. So an empty path
        /// gives the defaults, e.g. Home and Index.
        /// </summary>
        internal IDictionary<string, object> Match(string path)
        {
            var segments = (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var route in routes.Where(r => r.Key.Length >= segments.Length))
            {
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                var fits = true;
                for (var i = 0; i < route.Key.Length && fits; i++)
                {
                    var part = route.Key[i];
                    if (!part.StartsWith("{"))
                    {
                        fits = i < segments.Length && string.Equals(part, segments[i], StringComparison.OrdinalIgnoreCase);
                        continue;
                    }

                    var name = part.Trim('{', '}');
                    object value;
                    if (i < segments.Length)
                    {
                        values[name] = segments[i];
                    }
                    else if (route.Value.TryGetValue(name, out value))
                    {
                        if (value != UrlParameter.Optional)
                        {
                            values[name] = value;
                        }
                    }
                    else
                    {
                        fits = false;
                    }
                }

                if (fits)
                {
                    return values;
                }
            }

            throw new InvalidOperationException(string.Format("No route fits the path \"{0}\".", path));
        }
    }
}

namespace Magellan.Routing
{
    /// <summary>
    /// Marks a route value that a path may leave out.
    /// </summary>
    public sealed class UrlParameter
    {
        public static readonly UrlParameter Optional = new UrlParameter();

        private UrlParameter()
        {
        }
    }
}
