// Stand-in for the host platform: reads the XML documentation files of the loaded assemblies.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DRATERIA.ExtCore.Infrastructure;

namespace DRATERIA.Core.Internal
{
    public static class XmlDocumentationReader
    {
        public sealed class MemberHelp
        {
            /// <summary>The documentation id, such as "T:Ns.Type".</summary>
            public string Id { get; init; }
            public string Summary { get; init; }
            /// <summary>The ids that the summary refers to with see/seealso.</summary>
            public IReadOnlyList<string> References { get; init; }
        }

        private static readonly ConcurrentDictionary<string, MemberHelp> _help = new();
        private static readonly ConcurrentDictionary<Assembly, bool> _read = new();

        /// <summary>True when an XML documentation file lies beside the assembly.</summary>
        public static bool HasDocumentation(Assembly assembly) => GetXmlPath(assembly) != null;

        public static MemberHelp GetHelpById(string id)
        {
            foreach (var assembly in DocumentedAssemblies())
                _read.GetOrAdd(assembly, Read);
            return id != null && _help.TryGetValue(id, out var help) ? help : null;
        }

        public static MemberHelp GetHelp(Type type) => type == null ? null : GetHelpById("T:" + type.FullName?.Replace('+', '.'));

        /// <summary>The type of a documented assembly whose full name, else name, is <paramref name="name"/>.</summary>
        public static Type FindTypeByName(string name)
        {
            var types = DocumentedAssemblies().SelectMany(SafeTypes).ToList();
            return types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? types.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<Assembly> DocumentedAssemblies() =>
            AssemblyManager.LoadedAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct().Where(HasDocumentation);

        private static string GetXmlPath(Assembly assembly)
        {
            if (assembly == null || assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location))
                return null;
            var path = Path.ChangeExtension(assembly.Location, ".xml");
            return File.Exists(path) ? path : null;
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try { return assembly.GetExportedTypes(); }
            catch (Exception) { return Type.EmptyTypes; }
        }

        private static bool Read(Assembly assembly)
        {
            foreach (var member in XDocument.Load(GetXmlPath(assembly)).Descendants("member"))
            {
                var summary = member.Element("summary");
                var references = summary?.Descendants().Select(e => (string)e.Attribute("cref")).Where(c => c != null).ToList();
                var id = (string)member.Attribute("name");
                _help[id] = new MemberHelp { Id = id, Summary = summary == null ? "" : Text(summary), References = references ?? new List<string>() };
            }
            return true;
        }

        // The text of a doc element: references stand as their short name, whitespace is collapsed.
        private static string Text(XElement element)
        {
            var text = string.Concat(element.Nodes().Select(node => node switch
            {
                XText t => t.Value,
                XElement e when e.Attribute("cref") != null => ShortName((string)e.Attribute("cref")),
                XElement e when e.Attribute("name") != null && !e.Nodes().Any() => (string)e.Attribute("name"),
                XElement e => Text(e),
                _ => ""
            }));
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        // "M:Ns.Type.Method(System.String)" gives "Method".
        private static string ShortName(string cref)
        {
            var name = Regex.Replace(cref, @"^\w:|\(.*$", "");
            return name[(name.LastIndexOf('.') + 1)..];
        }
    }
}
