/*
 * Holds the list of placed builds as the state of a shared-logic module. Each entry stores a local
 * position and rotation, stability, level, a path byte, and its own and parent IDs. Commands can
 * replace the whole list or reset it to empty, and GetContainers hands out the stored array.
 */
using MessagePack;
using SharedLogic;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    [System.Serializable]
    [MessagePackObject]
    public class BuildContainer
    {
        /// <summary>
        /// MessagePack keys fix each field's position in serialized data, so reusing or renumbering
        /// a key breaks data that was already saved.
        /// </summary>
        [Key(0)]
        public float LocalPositionX;
        [Key(1)]
        public float LocalPositionY;
        [Key(2)]
        public float LocalPositionZ;

        [Key(3)]
        public float Stability;

        [Key(4)]
        public byte BuildPath;
        [Key(5)]
        public int BuildID;
        [Key(6)]
        public int BuildParentID;
        [Key(7)]
        public float LocalRotationX;
        [Key(8)]
        public float LocalRotationY;
        [Key(9)]
        public float LocalRotationZ;
        [Key(10)]
        public int Level;
    }
    [System.Serializable]
    [MessagePackObject]
    public class BuildContainers
    {
        [Key(0)]
        public BuildContainer[] Containers;
    }
    public class BuildModule : ModuleBase<BuildContainers>
    {
        public BuildModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }


        /// <summary>
        /// Stores the given array by reference, so a null argument is kept as is and later returned
        /// by GetContainers.
        /// </summary>
        [SharedLogicCommand]
        internal void SetContainers(BuildContainer[] containers)
        {
            State.Containers = containers;
        }


        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        /// <summary>
        /// Returns the live array held in state, so a caller that edits its elements changes module
        /// state directly.
        /// </summary>
        public BuildContainer[] GetContainers()
        {
            return State.Containers;
        }

        /// <summary>
        /// The default is an empty array rather than null, so callers can iterate right after a
        /// reset.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new BuildContainers();
            State.Containers = new BuildContainer[0];
        }
    }
}
