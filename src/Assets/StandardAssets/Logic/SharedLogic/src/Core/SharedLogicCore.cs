using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic.Exceptions;
using SharedLogic.Extensions;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SharedLogic.Core
{
    /// <summary>
    /// Класс логики. Все редактирования игры логичными пакетами, которые будут
    /// объявлены общими для клиента и сервера проводятся в нем. Стоит отметить, что
    /// все данные должны быть сериализованными и десериализованными из и в строку для основного
    /// обмена данными с сервером. То же относится и к наследуемым модулям. Две задачи этой логики это обмен
    /// данных с сервером и защита от мошенничества.
    /// </summary>
    public class SharedLogicCore
    {
        private Type[] _availableTypes;

        private Dictionary<Type, IInternalModule> _modules = new Dictionary<Type, IInternalModule>();
        private Dictionary<int, IInternalModule> _modulesByHash = new Dictionary<int, IInternalModule>();

        private Dictionary<int, byte[]> _savedSates;

        public readonly ushort CurrentVersion = 3;

        public SharedLogicHashMaps HashMaps;
        private const ushort FirstMethodIndex = 1;

        private readonly Dictionary<MemoryStream, Task> _serializingTasks = new Dictionary<MemoryStream, Task>();

        /// <summary>
        /// Создает ядро Shared логики. После создания ядра, никаких модулей не будет в наличии. Все они создаются в
        /// результате вызова декларированных методов.
        /// </summary>
        /// <param name="types">Типы Shared модулей</param>
        /// <param name="hashMaps">Карты lookup таблиц</param>
        /// <param name="states">Сохраненые состояния</param>
        internal SharedLogicCore(Type[] types = null, SharedLogicHashMaps hashMaps = null,
            Dictionary<int, byte[]> states = null)
        {
            SetSavedStates(states);
            _availableTypes = types ?? new Type[] { };

            foreach (var t in _availableTypes)
            {
                RegisterAvailableType(t);
            }

            Array.Sort(_availableTypes, new TypeHashComparer());

            HashMaps = hashMaps ?? CalcMaps(_availableTypes);

            Get<SavesMigrationModule>().Migrate(_savedSates);

            UpdateSerializedState();
        }

        public byte[] SerialisedState { get; private set; }

        public int SerializesHash { get; private set; }


        internal async void UpdateSerializedState()
        {
            foreach (var module in _modules.ToArray())
            {
                module.Value.BeforeGetState();
            }
           
            Parallel.ForEach(_modules, MulithreadAction);

            this.SerialisedState = Serializer.SerializeUnsafe(_savedSates);
            this.SerializesHash = this.SerialisedState.ComputeHash();
        }

        void MulithreadAction(KeyValuePair<Type, IInternalModule> c)
        {
            var state = c.Value.GetSerializedState();

            lock (_savedSates)
            {
                this._savedSates[HashMaps.TypeToHashMap[c.Key]] = state;
            }
        }
      
        /// <summary>
        /// Помещает в кеш (_savedStates) состояния.
        /// </summary>
        /// <param name="states"></param>
        private void SetSavedStates(Dictionary<int, byte[]> states)
        {
            _savedSates = states ?? new Dictionary<int, byte[]>();
        }

        /// <summary>
        /// Высчитывает LookUp таблицы. Это важный этап, по сути одинаковые версии LookUp будут
        /// означать, что код идентичен.
        /// </summary>
        /// <param name="types"></param>
        /// <returns></returns>
        internal static SharedLogicHashMaps CalcMaps(Type[] types)
        {
            var hashMaps = new SharedLogicHashMaps();
            var currentMethodIndex = FirstMethodIndex;

            //Этот блок вычисляет мапы! Но не создает модули...
            #region MapsCalculation

            hashMaps.HashToTypeMap = new Dictionary<int, Type>();
            hashMaps.TypeToHashMap = new Dictionary<Type, int>();
            hashMaps.TypeToMethodCode = new Dictionary<Type, int[]>();
            hashMaps.MethodCodeToMethdoInfo = new Dictionary<int, MethodInfo>();
            hashMaps.MethodCodeToModuleHash = new Dictionary<int, int>();
            hashMaps.MethodNameToMethdoCode = new Dictionary<string, int>();

            for (var typeIndex = 0; typeIndex < types.Length; typeIndex++)
            {
                var type = types[typeIndex];
                var hash = type.ComputeHash();

                hashMaps.TypeToHashMap.Add(type, hash);
                hashMaps.HashToTypeMap.Add(hash, type);

                var mds = type.GetSharedMethods();

                hashMaps.TypeToMethodCode.Add(type, new int[mds.Length]);

                for (var methodIndex = 0; methodIndex < mds.Length; methodIndex++)
                {
                    var md = mds[methodIndex];
                    hashMaps.MethodCodeToMethdoInfo.Add(currentMethodIndex, md);
                    hashMaps.MethodCodeToModuleHash.Add(currentMethodIndex, hash);
                    hashMaps.MethodNameToMethdoCode.Add(type.Name + "." + md.Name, currentMethodIndex);
                    hashMaps.TypeToMethodCode[type][methodIndex] = currentMethodIndex;
                    currentMethodIndex++;
                }
            }

            #endregion

            return hashMaps;
        }

        public Type[] AvailableTypes()
        {
            return _availableTypes;
        }

        internal object ProceedCommand(CommandData data)
        {
            return ProcessCommand(data.CommandId, data.Params);
        }


        internal object ProcessCommand(int commandCode, byte[] data)
        {
            if (!HashMaps.MethodCodeToMethdoInfo.ContainsKey(commandCode))
            {
                throw new MethodNotFoundException(commandCode.ToString());
            }

            var hash = HashMaps.MethodCodeToModuleHash[commandCode];
            var module = GetByHash(hash);

            var res = HashMaps.MethodCodeToMethdoInfo[commandCode].Invoke(module, Serializer.Deserialize<object[]>(data));

            return res;
        }

        /// <summary>
        /// Регистрирует доступные типы модулей.
        /// </summary>
        /// <param name="type"></param>
        private void RegisterAvailableType(Type type)
        {
            if (!_availableTypes.Contains(type))
            {
                var newTypes = new Type[_availableTypes.Length + 1];
                _availableTypes.CopyTo(newTypes, 0);
                newTypes[newTypes.Length - 1] = type;
                _availableTypes = newTypes;
            }
        }

        /// <summary>
        /// Создает модуль согласно типу
        /// </summary>
        /// <param name="type"></param>
        /// <exception cref="ModuleCreatIngException"></exception>
        internal void CreateModule(Type type)
        {
            if (_modules.ContainsKey(type))
            {
                return;
            }

            var module = Activator.CreateInstance(type, this) as IInternalModule;

            if (module == null)
            {
                throw new ModuleCreatIngException(type.ToString());
            }

            if (_savedSates.ContainsKey(HashMaps.TypeToHashMap[type]))
            {
                module.SetState(_savedSates[HashMaps.TypeToHashMap[type]]);
            }
            else
            {
                module.MakeDefaultState();
            }

            _modules.Add(type, module);
            _modulesByHash.Add(type.ComputeHash(), module);
            module.AfterStateSetted();
        }

        /// <summary>
        /// Делает то же, что и Get(Type), но принимает в качестве аргумента ISharedModule, который должен быть реализован.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Get<T>() where T : class, ISharedModule
        {
            var t = typeof(T);

            return Get(t) as T;
        }

        /// <summary>
        /// Делает то же, что и GetByHash, но принимает в качестве аргумента Тип. Тип может быть получен благодаря
        /// методу typeof. 
        /// В случае, если модуля еще нет, модуль создается на основе удержанных данных.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        /// <exception cref="ModuleNotFoundException"></exception>
        internal IInternalModule Get(Type type)
        {
            if (!_modules.ContainsKey(type))
            {
                if (!_availableTypes.Contains(type))
                {
                    throw new ModuleNotFoundException(type);
                }

                CreateModule(type);
            }


            return _modules[type];
        }

        /// <summary>
        /// Делает то же, что и GetByHash, но принимает в качестве аргумента Hash. Интерфейс использует Type, поэтому
        /// метод вам не понадобится.  
        /// В случае, если модуля еще нет, модуль создается на основе удержанных данных.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        /// <exception cref="ModuleNotFoundException"></exception>
        internal IInternalModule GetByHash(int hash)
        {
            if (!_modulesByHash.ContainsKey(hash))
            {
                if (!HashMaps.HashToTypeMap.ContainsKey(hash))
                {
                    throw new ModuleNotFoundException(hash);
                }

                CreateModule(HashMaps.HashToTypeMap[hash]);
            }

            return _modulesByHash[hash];
        }
    }
}
