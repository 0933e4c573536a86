/*
 * Finds a type's methods of any visibility marked with SharedLogicCommandAttribute, sorted by
 * descending hash, so CalcMaps numbers them the same way whatever order reflection returns.
 */
using System;
using System.Linq;
using System.Reflection;
using SharedLogic.Core;

namespace SharedLogic.Extensions
{
    public static class ReflectionExtensions
    {
        internal static MethodInfo[] GetSharedMethods(this Type t)
        {
            var methodInfos =
                t
                    .GetMethods((BindingFlags) (-1))
                    .Where(c => c.GetCustomAttribute<SharedLogicCommandAttribute>() != null)
                    .ToArray();

            Array.Sort(methodInfos, new MethodHashComparer());
            return methodInfos;
        }
    }
}
