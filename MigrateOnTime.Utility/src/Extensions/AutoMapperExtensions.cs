/*
 * Helpers over the static AutoMapper Mapper. One marks every destination property ignored in a map
 * definition. The other builds a T from the first source and then overlays each later source onto
 * it, in argument order.
 */
using AutoMapper;
using System;
using System.Linq;

namespace MigrateOnTime.Utility.Extensions
{
    public static class AutoMapperExtensions
    {
        public static IMappingExpression<TSource, TDest> IgnoreAllUnmapped<TSource, TDest>(this IMappingExpression<TSource, TDest> expression)
        {
            // Covers every public property of TDest, whether or not a matching source member
            // exists.
            foreach (var property in typeof(TDest).GetProperties())
                expression.ForMember(property.Name, opt => opt.Ignore());
            return expression;
        }

        public static T Map<T>(params object[] sources) where T : class
        {
            if (!sources.Any())
                return null;

            object sourceObject = sources[0];
            // Example: Map<Dto>(a, b) creates the Dto from a and then maps b onto it, so b's
            // values win where both set a member.
            T destObject = Map<T>(sourceObject);

            if (sources.Count() > 1)
                Map(destObject, sources.Skip(1).ToArray());

            return destObject;
        }

        private static void Map(object destination, params object[] sources)
        {
            if (!sources.Any())
                return;

            var destType = destination.GetType();

            foreach (var source in sources)
            {
                var sourceType = source.GetType();
                // Runtime types are used, so a map from each source's actual type to the
                // destination type must already be configured.
                Mapper.Map(source, destination, sourceType, destType);
            }
        }

        private static T Map<T>(object source) where T : class
        {
            return Mapper.Map(source, source.GetType(), typeof(T)) as T;
        }
    }
}
