/*
 * Declares the serialized player inventory state, a MessagePack object whose key 0 holds the item
 * storage.
 */
using System.Runtime.CompilerServices;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using ConcreteSharedLogic.src.Items;

namespace ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class PlayInventoryInfo
    {
        [Key(0)]
        public GameItemStorage Items;
    }
}
