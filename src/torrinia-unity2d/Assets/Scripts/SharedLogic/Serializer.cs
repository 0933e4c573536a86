/*
 * Wraps MessagePack serialization behind static methods that all use the library's default
 * resolver. The static constructor registers the resolver chain before any of these methods first
 * runs, so every call goes through that chain.
 */
using System.IO;
using System.Threading.Tasks;
 
 
using MessagePack;
using MessagePack.Resolvers;
 
namespace SharedLogic {
    public class Serializer {
         
         
        static Serializer() {
            // The resolvers are tried in this order, and the first one that supplies a formatter
            // for a type is used, so generated formatters take precedence over built-in ones.
            MessagePack.Resolvers.CompositeResolver.RegisterAndSetAsDefault(MessagePack.Resolvers.GeneratedResolver.Instance,MessagePack.Resolvers.BuiltinResolver.Instance,MessagePack.Resolvers.AttributeFormatterResolver.Instance,MessagePack.Resolvers.PrimitiveObjectResolver.Instance);
        }
        
        public static System.Threading.Tasks.Task SerializeAsync<T>(System.IO.Stream stream, T obj) {
            return MessagePack.MessagePackSerializer.SerializeAsync(stream, obj, MessagePack.MessagePackSerializer.DefaultResolver);
        }

        public static byte[] Serialize<T>(T obj)
        {
            return MessagePack.MessagePackSerializer.Serialize(obj, MessagePack.MessagePackSerializer.DefaultResolver);
        }

        public static byte[] SerializeUnsafe<T>(T obj)
        {
            // The segment views a buffer that the serializer reuses, so its bytes are copied into
            // a new array of exactly segment.Count length.
            var segment = MessagePack.MessagePackSerializer.SerializeUnsafe(obj, MessagePack.MessagePackSerializer.DefaultResolver);
            var array = new byte[segment.Count];
            for (int i = 0; i < segment.Count; i++)
            {
                array[i] = segment.Array[segment.Offset + i];
            }

            return array;
        }

        public static T Deserialize<T>(byte[] data)
        {
            return MessagePack.MessagePackSerializer.Deserialize<T>(data, MessagePack.MessagePackSerializer.DefaultResolver);
        }

    }
}
