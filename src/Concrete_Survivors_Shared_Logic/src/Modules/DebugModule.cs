/*
 * When a default state is built, registers one storage with StoragesModule (passing 15) and the
 * "furniture_campfire" and "furniture_sawmill" fabriques with FabriquesModule, then keeps the
 * three returned ids in a DebugState that GetInfo hands back.
 */
using SharedLogic.Core;
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public class DebugState
    {
        [Key(0)]
        public int DebugBoxId;
        [Key(1)]
        public int DebugOvenId;
        [Key(2)]
        public int DebugFactorieId;
    }
    public class DebugModule : ModuleBase<DebugState>
    {
        public DebugModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        protected override void MakeDefaultStateProtected()
        {
            var debugState = new DebugState();

            debugState.DebugBoxId = SharedLogic.Get<StoragesModule>().RegisterStorage(15);

            debugState.DebugOvenId = SharedLogic.Get<FabriquesModule>().RegisterNew("furniture_campfire");
            debugState.DebugFactorieId = SharedLogic.Get<FabriquesModule>().RegisterNew("furniture_sawmill");
            // State is set only after all three registrations have returned their ids.
            State = debugState;
        }

        public DebugState GetInfo()
        {
            return State;
        }
    }
}
