/*
 * Keeps a MessagePack-serializable list of placed furniture entries, each with a byte ID, an int
 * ID, and a local position and rotation. The state starts as an empty array, SetContainers
 * replaces it wholesale, Reset restores it to empty, and GetContainers reads it back.
 */
using System;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    [Serializable]
    [MessagePackObject(false)]
    public class FurnitureContainer
    {
        /// <summary>
        /// Key numbers fix each field's place in the MessagePack data, so renumbering them breaks
        /// reading state serialized with the old keys.
        /// </summary>
        [Key(0)]
        public SharedVector3 LocalPosition;

        [Key(1)]
        public byte ID;

        [Key(2)]
        public SharedVector3 LocalRotation;

        [Key(3)]
        public int IntID;
    }

    [Serializable]
    [MessagePackObject(false)]
    public class FurnitureContainers
    {
        [Key(0)]
        public FurnitureContainer[] Containers;
    }

    public class FurnitureModule :SharedLogic.ModuleBase<FurnitureContainers>
    {
        public FurnitureModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        [SharedLogicCommand]
        internal void SetContainers(FurnitureContainer[] containers)
        {
            // Stores the caller's array itself, so later edits to that array also change the
            // state.
            State.Containers = containers;
        }

        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        /// <summary>
        /// Returns the stored array, not a copy; after a default state or Reset it is an empty
        /// array rather than null.
        /// </summary>
        public FurnitureContainer[] GetContainers()
        {
            return State.Containers;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new FurnitureContainers()
            {
                Containers = new FurnitureContainer[0]
            };
        }
    }
}
