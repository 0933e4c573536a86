/*
 * Defines the MessagePack-serializable data kept for island objects, the current island and the
 * player's death: a float vector that converts to and from Unity's Vector3, per-object records,
 * groups of objects with a seed under a string and int lookup, timestamps, and a death record.
 * Apart from the vector conversion and a factory for new objects, these types only hold data.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// A plain float triple that lets positions be serialized with MessagePack; FromVector and
    /// ToVector3 copy the three components in each direction.
    /// </summary>
    [MessagePackObject(false)]
    public class SharedVector3
    {
        /// <summary>
        /// Key attributes fix each field's position in the MessagePack array, so renumbering them
        /// breaks reading saved data.
        /// </summary>
        [Key(0)]
        public float X;

        [Key(1)]
        public float Y;

        [Key(2)]
        public float Z;

        public static SharedVector3 FromVector(Vector3 vec)
        {
            return new SharedVector3
            {
                X = vec.x,
                Y = vec.y,
                Z = vec.z
            };
        }

        public Vector3 ToVector3()
        {
            return new Vector3(X,Y,Z);
        }
    }

    [MessagePackObject(false)]
    public class IslandObject
    {
        [Key(0)]
        public int Id;

        [Key(1)]
        public bool IsAlive;

        [Key(2)]
        public int InventoryId;

        [Key(3)]
        public SharedVector3 DieCoords;

        [Key(4)]
        public bool AlreadyInteracted;

        /// <summary>
        /// A new object starts alive, has no death coordinates and has InventoryId -1;
        /// AlreadyInteracted keeps its default of false.
        /// </summary>
        public static IslandObject CreateById(int id)
        {
            return new IslandObject
            {
                Id = id,
                IsAlive = true,
                InventoryId = -1,
                DieCoords = null
            };
        }
    }

    [MessagePackObject(false)]
    public class SphereInfo
    {
        [Key(0)]
        public int Seed;

        [Key(1)]
        public IslandObject[] IslandObjects;
    }

    [MessagePackObject(false)]
    public class IslandObjectState
    {
        /// <summary>
        /// A two-level lookup: an outer string key, then an int key, leads to a SphereInfo that
        /// holds a seed and its objects.
        /// </summary>
        [Key(0)]
        public Dictionary<string, Dictionary<int, SphereInfo>> Info;

        [Key(1)]
        public Dictionary<string, long> TimeStamps;

        [Key(2)]
        public string CurrentIsland;

        [Key(3)]
        public PlayerDieInfo DieInfo;

        [Key(4)]
        public bool FirstIslandExited;
    }

    [MessagePackObject(false)]
    public class PlayerDieInfo
    {
        [Key(0)]
        public string IslandName;

        [Key(1)]
        public SharedVector3 DieCoords;

        [Key(2)]
        public int InventoryId;

        [Key(3)]
        public long TimeStamp;

        [Key(4)]
        public bool NotFinished;
    }
}
