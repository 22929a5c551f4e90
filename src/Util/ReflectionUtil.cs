/*
 * Every assembly loaded in the current AppDomain is searched, either for one type by full name or
 * for all types marked with an attribute. Assemblies are visited in the order GetAssemblies
 * returns them, so when two hold the same full name the first one found wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CoreKit.Util
{
    public static class ReflectionUtil
    {
        /// <summary>
        /// Null when no loaded assembly holds a type of that full name.
        /// </summary>
        public static Type GetTypeInAllAssembly(string fullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(fullName))
                .FirstOrDefault(type => type != null);
        }

        public static List<Type> GetAllTypesWithAttribute<TAttribute>(bool inherit) where TAttribute : Attribute
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(GetLoadableTypes)
                .Where(type => type.IsDefined(typeof(TAttribute), inherit))
                .ToList();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            // GetTypes throws ReflectionTypeLoadException when some types cannot load. The types
            // that did load are kept and the null entries dropped, so one faulty assembly does not
            // abort the whole search.
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
