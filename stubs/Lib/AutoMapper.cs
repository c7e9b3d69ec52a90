// Stand-in for the old static AutoMapper API (<= 4.x): Profile.Configure(), Mapper.CreateMap<A,B>(),
// Mapper.Map<T>(object) for objects and lists. Served AutoMapper versions no longer have this API.
// It copies the same-named public properties of the maps created.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AutoMapper
{
    public abstract class Profile
    {
        protected virtual void Configure() { }

        internal void Apply() { Configure(); }
    }

    public static class Mapper
    {
        private static readonly HashSet<Tuple<Type, Type>> Maps = new HashSet<Tuple<Type, Type>>();

        public static void AddProfile(Profile profile)
        {
            profile.Apply();
        }

        public static void CreateMap<TSource, TDestination>()
        {
            lock (Maps) Maps.Add(Tuple.Create(typeof(TSource), typeof(TDestination)));
        }

        public static TDestination Map<TDestination>(object source)
        {
            return (TDestination)Map(source, typeof(TDestination));
        }

        private static object Map(object source, Type destType)
        {
            if (source == null) return null;
            Type destItem = ItemType(destType);
            if (destItem != null && source is IEnumerable)
            {
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(destItem));
                foreach (object item in (IEnumerable)source) list.Add(Map(item, destItem));
                return list;
            }
            // A missing map throws InvalidOperationException in this stub, whereas AutoMapper
            // throws its own AutoMapperMappingException.
            lock (Maps)
                if (!Maps.Contains(Tuple.Create(source.GetType(), destType)))
                    throw new InvalidOperationException("Missing map from " + source.GetType().FullName + " to " + destType.FullName);
            object dest = Activator.CreateInstance(destType);
            // This stub copies only same-named top-level properties. Unlike AutoMapper, it does no
            // flattening (Customer.Name into CustomerName) and does not map nested objects through
            // their own maps.
            foreach (var sp in source.GetType().GetProperties().Where(p => p.CanRead))
            {
                var dp = destType.GetProperty(sp.Name);
                if (dp == null || !dp.CanWrite) continue;
                object value = sp.GetValue(source, null);
                Type target = Nullable.GetUnderlyingType(dp.PropertyType) ?? dp.PropertyType;
                if (value == null)
                    dp.SetValue(dest, dp.PropertyType.IsValueType && Nullable.GetUnderlyingType(dp.PropertyType) == null ? Activator.CreateInstance(target) : null, null);
                else
                    dp.SetValue(dest, target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target), null);
            }
            return dest;
        }

        private static Type ItemType(Type type)
        {
            if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type)) return null;
            var e = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return e == null ? null : e.GetGenericArguments()[0];
        }
    }
}
