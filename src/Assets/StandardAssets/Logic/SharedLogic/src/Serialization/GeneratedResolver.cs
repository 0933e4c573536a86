/*
 * MessagePack resolver that caches one formatter per type T in a nested generic static class, so
 * the lookup helper runs once per T and later GetFormatter calls just read a field.
 */
using MessagePack;
using MessagePack.Formatters;

namespace MessagePack.Resolvers {
    public class GeneratedResolver : IFormatterResolver
    {
        public static readonly IFormatterResolver Instance = new GeneratedResolver();

        private GeneratedResolver()
        {
        }

        public IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.formatter;
        }

        private static class FormatterCache<T>
        {
            public static readonly IMessagePackFormatter<T> formatter;

            static FormatterCache()
            {
                // If the helper has no formatter for T, the field stays null.
                var f = GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T));
                if (f != null)
                {
                    formatter = (IMessagePackFormatter<T>) f;
                }
            }
        }
    }
}
