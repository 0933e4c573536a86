/*
 * Builds shared-logic cores from the module classes in the executing assembly. The module types,
 * and the hash maps SharedLogicCore.CalcMaps derives from them, are computed on first access and
 * cached in static fields, so every core and every code-generation run share them.
 * CreateNewSharedLogic can seed a core from serialised state, and GenerateCodeForSharedCommands
 * turns each module's method codes into generated class source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SharedLogic;
using SharedLogic.CodeGenerator;
using SharedLogic.Core;
using ConcreteSharedLogic;

namespace ConcreteSharedLogic
{
    public class ConcreteSLCreater
    {
        private static SharedLogicHashMaps _hashMaps;
        private static Type[] _types;

        public static SharedLogicCore CreateNewSharedLogic(byte[] serializedsate = null)
        {
            // A null argument starts the core with no saved state; otherwise the bytes must
            // deserialise to a map from int keys to byte arrays.
            return new SharedLogicCore(ConcreteLogicTypes, ConcretHashMaps, serializedsate == null ? null : Serializer.Deserialize<Dictionary<int, byte[]>>(serializedsate));
        }

        public static SharedLogicHashMaps ConcretHashMaps
        {
            get
            {
                if (_hashMaps == null)
                    _hashMaps = GetConcretHashMaps();
                return _hashMaps;
            }
        }

        public static Type[] ConcreteLogicTypes
        {
            get
            {
                if (_types == null)
                    _types = GetConcreteLogicTypes();
                return _types;
            }
        }
        public static SharedLogicHashMaps GetConcretHashMaps()
        {
            return SharedLogicCore.CalcMaps(ConcreteLogicTypes);

        }
        private static Type[] GetConcreteLogicTypes()
        {
            // Any non-abstract class that implements ISharedModule, directly or through a base
            // class, counts as a module.
            return Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && t.IsAbstract == false && t.GetInterfaces().Contains(typeof(ISharedModule))).ToArray();
        }

        public Dictionary<string, string> GenerateCodeForSharedCommands()
        {
            var hashMaps = ConcretHashMaps;

            var result = new Dictionary<string, string>();

            foreach (var t in hashMaps.TypeToMethodCode)
            {
                var methodInfos = new Dictionary<int, MethodInfo>();
                for (var i = 0; i < t.Value.Length; i++)
                {
                    var code = t.Value[i];
                    methodInfos.Add(code, hashMaps.MethodCodeToMethdoInfo[code]);
                }

                // Results are keyed by the type's simple Name, so two modules with the same name
                // in different namespaces make Add throw.
                result.Add(t.Key.Name, CodeGenerator.GenerateClassForSharedLogicModule(t.Key.Name, methodInfos));

            }
            return result;
        }
    }
}
