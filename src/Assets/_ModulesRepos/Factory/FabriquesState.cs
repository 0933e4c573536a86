/*
 * Holds the serializable production state of factories: FabriquesState maps an integer key to one
 * ConcreteFabriqueState, whose MessagePack Key numbers fix each field's slot in the encoded data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject()]
    public class ConcreteFabriqueState
    {
        [Key(0)]
        public string CurrentReciepeInProgress;

        [Key(1)]
        public Int32 InventoryId;

        [Key(2)]
        public Int64 StartTimeStamp;

        [Key(3)]
        public Int64 EndTimeStamp;

        [Key(4)]
        public Int64 MsToEnd;

        [Key(5)]
        public string FactoryId;

        [Key(6)]
        public Int64 StartFuelTime;

        [Key(7)]
        public Int64 EndFuelTime;

        [Key(8)]
        public long LastCheckedTime;

        [Key(9)]
        public string CurrentFuel;

        [Key(10)]
        public bool IsProgressStoped;

        /// <summary>
        /// Cached definition lookup, excluded from serialization; SingleOrDefault throws if two
        /// definitions share FactoryId, and a null result is not cached, so a missing definition is
        /// searched for again on each access.
        /// </summary>
        [IgnoreMember]
        private FurnituresItems _furnitureItem;

        [IgnoreMember]
        public FurnituresItems FurnitureItem => _furnitureItem ?? (_furnitureItem = Definitions.GetAll<FurnituresItems>().SingleOrDefault(c => c.Id == FactoryId));
    }

    [MessagePackObject()]
    public class FabriquesState
    {
        [Key(0)]
        public Dictionary<int, ConcreteFabriqueState> Fabriques;
    }
}
