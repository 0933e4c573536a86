/*
 * Plain holder of lookup tables linking module hashes, module types, method codes, MethodInfo and
 * method names; the fields start null and must be assigned by whoever builds it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SharedLogic.Core
{
    /// <summary>
    /// LookUp таблицы модулей и команд.
    /// </summary>
    public class SharedLogicHashMaps
    {
        public Dictionary<int, Type> HashToTypeMap;
        public Dictionary<Type, int> TypeToHashMap;
        public Dictionary<Type, int[]> TypeToMethodCode;
        public Dictionary<int, MethodInfo> MethodCodeToMethdoInfo;
        public Dictionary<int, int> MethodCodeToModuleHash;
        public Dictionary<string, int> MethodNameToMethdoCode;
    }
}
