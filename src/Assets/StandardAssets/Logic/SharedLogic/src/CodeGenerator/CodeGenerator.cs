/*
 * Produces C# source text for a static class named after the module plus Commands. For each
 * code-to-method entry it emits a ushort constant and a factory method with the same parameters.
 * Each factory method returns CommandData holding that code and the arguments serialized as one
 * object array. TypeName writes fully qualified names, so parameter types need no extra usings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SharedLogic.CodeGenerator
{
    /// <summary>
    /// Генерирует текст класса с командами модуля: по методу на команду, который упаковывает
    /// параметры в CommandData с кодом этой команды.
    /// </summary>
    public static class CodeGenerator
    {
        public static string GenerateClassForSharedLogicModule(string moduleTypeName, Dictionary<int, MethodInfo> methodsByCode)
        {
            var code = new StringBuilder();
            code.AppendLine("using SharedLogic;");
            code.AppendLine("using SharedLogic.Core;");
            code.AppendLine();
            code.AppendLine("namespace SharedLogic.Commands");
            code.AppendLine("{");
            code.AppendLine($"    public static class {moduleTypeName}Commands");
            code.AppendLine("    {");
            // Sorting by code makes the text identical for the same methods, regardless of
            // dictionary order.
            foreach (var pair in methodsByCode.OrderBy(p => p.Key))
            {
                var parameters = pair.Value.GetParameters();
                var signature = string.Join(", ", parameters.Select(p => $"{TypeName(p.ParameterType)} {p.Name}"));
                var arguments = string.Join(", ", parameters.Select(p => p.Name));
                code.AppendLine($"        public const ushort {pair.Value.Name}Code = {pair.Key};");
                code.AppendLine();
                code.AppendLine($"        public static CommandData {pair.Value.Name}({signature})");
                code.AppendLine("        {");
                // Doubled braces print literal braces. Example: code 5 for Craft(string id, int
                // count) yields CraftCode = 5 and Params = Serializer.Serialize(new object[] { id,
                // count }).
                code.AppendLine($"            return new CommandData {{ CommandId = {pair.Value.Name}Code, Params = Serializer.Serialize(new object[] {{ {arguments} }}) }};");
                code.AppendLine("        }");
                code.AppendLine();
            }

            code.AppendLine("    }");
            code.AppendLine("}");
            return code.ToString();
        }

        private static string TypeName(System.Type type)
        {
            if (!type.IsGenericType)
            {
                return "global::" + type.FullName.Replace('+', '.');
            }

            var name = type.GetGenericTypeDefinition().FullName;
            // Strips the arity suffix, so List`1 becomes List, and the type arguments recurse;
            // List<int> gives global::System.Collections.Generic.List<global::System.Int32>.
            name = name.Substring(0, name.IndexOf('`')).Replace('+', '.');
            return $"global::{name}<{string.Join(", ", type.GetGenericArguments().Select(TypeName))}>";
        }
    }
}
