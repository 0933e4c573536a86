/*
 * Builds the registration command payload: CreateData fills the struct with data type 1 and the
 * user's guid and data string, then returns the bytes from SharedLogic.Serializer.
 */
using MessagePack;

namespace Networking
{
    [MessagePackObject(false)]
    public struct CmdRegistrationData
    {
        /// <summary>
        /// Keys 0 to 2 fix each field's position in the serialized form.
        /// </summary>
        [Key(0)]
        public byte UserDataType;
        [Key(1)]
        public string UserGuid;
        [Key(2)]
        public string UserDataString;

        
        public static byte[] CreateData(string userGuid, string userDataString)
        {
            var data = new CmdRegistrationData()
            {
                UserDataType = 1,
                UserGuid = userGuid,
                UserDataString = userDataString,
            };

            return SharedLogic.Serializer.Serialize(data);
        }
    }
}
