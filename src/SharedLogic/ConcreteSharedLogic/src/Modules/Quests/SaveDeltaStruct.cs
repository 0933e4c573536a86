/*
 * MessagePack record that pairs two integer hashes with a raw byte payload, keyed by position.
 */
using ConcreteSharedLogic.src;
using MessagePack;

namespace ConcreteSharedLogic.src
{
    [MessagePackObject(false)]
    public class SaveDeltaStruct
    {
        [Key(0)]
        public int OwnHash;
        [Key(1)]
        public int HashAppliedTo;
        [Key(2)]
        public byte[] Data;
    }
}
