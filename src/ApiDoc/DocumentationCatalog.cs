/*
 * Builds a reflection-based catalog of an API for display: which loaded assemblies carry XML
 * documentation, which top-level public types they export, and which public members each type has.
 * GetDocumentedAssemblies feeds the assembly list; GetTypes and GetMembers then drill into a
 * chosen assembly and type. SafeExportedTypes is the single path for type enumeration, so load
 * failures shrink the result instead of throwing. All listings are sorted case-insensitively by
 * name.
 */
using System.Diagnostics;
using System.Reflection;
using DRATERIA.Core.Internal;
using DRATERIA.ExtCore.Infrastructure;

namespace DRATERIA.Documentation.ApiDoc;
public sealed class ApiAssemblyInfo
{
  /// <summary>
  /// Version is null when the assembly name carries no version; TypeCount counts only non-nested
  /// exported types.
  /// </summary>
  public Assembly Assembly { get; init; }
  public string Name { get; init; }
  public string Version { get; init; }
  public int TypeCount { get; init; }
}

public sealed class ApiTypeMembers
{
  public IReadOnlyList<PropertyInfo> Properties { get; init; }
  public IReadOnlyList<MethodInfo> Methods { get; init; }
  public IReadOnlyList<EventInfo> Events { get; init; }
  public IReadOnlyList<FieldInfo> Fields { get; init; }
}

public static class DocumentationCatalog
{
  /// <summary>Loaded assemblies that actually ship XML documentation.</summary>
  public static IReadOnlyList<ApiAssemblyInfo> GetDocumentedAssemblies()
  {
    // Keyed by simple assembly name, case-insensitively, so the first assembly seen under a name
    // wins and later ones are ignored.
    var assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
    void Add(IEnumerable<Assembly> source)
    {
      foreach (var assembly in source ?? Enumerable.Empty<Assembly>())
      {
        if (assembly == null || assembly.IsDynamic)
          continue;
        var name = assembly.GetName().Name;
        if (string.IsNullOrEmpty(name) || assemblies.ContainsKey(name))
          continue;
        if (XmlDocumentationReader.HasDocumentation(assembly))
          assemblies[name] = assembly;
      }
    }

    // Order matters: assemblies from this list are added before the AppDomain's, so they win any
    // name clash.
    Add(AssemblyManager.LoadedAssemblies); // platform + installed extensions
    Add(AppDomain.CurrentDomain.GetAssemblies());

    return assemblies.Values
      .Select(a => new ApiAssemblyInfo
      {
        Assembly = a,
        Name = a.GetName().Name,
        Version = a.GetName().Version?.ToString(),
        TypeCount = SafeExportedTypes(a).Count()
      })
      .OrderBy(i => i.Name, StringComparer.OrdinalIgnoreCase)
      .ToList();
  }

  public static IReadOnlyList<Type> GetTypes(Assembly assembly, string search = null)
  {
    search = search?.Trim();
    // An empty or whitespace-only search returns every type; otherwise a match in either the type
    // name or its namespace is enough.
    return SafeExportedTypes(assembly)
      .Where(t => string.IsNullOrEmpty(search) ||
                  t.Name.Contains(search, StringComparison.OrdinalIgnoreCase) ||
                  (t.Namespace?.Contains(search, StringComparison.OrdinalIgnoreCase) ?? false))
      .OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase)
      .ToList();
  }

  public static ApiTypeMembers GetMembers(Type type, bool includeInherited = false)
  {
    if (type == null)
      return new ApiTypeMembers { Properties = Array.Empty<PropertyInfo>(), Methods = Array.Empty<MethodInfo>(), Events = Array.Empty<EventInfo>(), Fields = Array.Empty<FieldInfo>() };

    var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
    // Without DeclaredOnly, reflection also returns public members of base types.
    if (!includeInherited)
      flags |= BindingFlags.DeclaredOnly;

    return new ApiTypeMembers
    {
      Properties = type.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0).OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList(),
      Methods = type.GetMethods(flags).Where(m => !m.IsSpecialName && m.DeclaringType != typeof(object)).OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).ThenBy(m => m.GetParameters().Length).ToList(),
      Events = type.GetEvents(flags).OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList(),
      Fields = type.GetFields(flags).Where(f => !f.IsSpecialName).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList()
    };
  }

  /// <summary>"Method(TypeA, TypeB)" shortened signature for display.</summary>
  public static string GetMethodSignature(MethodInfo method)
  {
    if (method == null)
      return "";
    // Uses Type.Name, so generic parameters show as e.g. "List`1" and no namespaces appear.
    return method.Name + "(" + string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name)) + ")";
  }

  private static IEnumerable<Type> SafeExportedTypes(Assembly assembly)
  {
    if (assembly == null)
      return Enumerable.Empty<Type>();
    try
    {
      return assembly.GetExportedTypes().Where(t => !t.IsNested);
    }
    catch (ReflectionTypeLoadException ex)
    {
      // When some types fail to load, the types that did load are still returned; unloaded entries
      // are null and are dropped.
      return ex.Types.Where(t => t != null && t.IsPublic && !t.IsNested);
    }
    catch (Exception ex)
    {
      Trace.TraceWarning("DocumentationCatalog: cannot enumerate types of '" + assembly.FullName + "': " + ex.Message);
      return Enumerable.Empty<Type>();
    }
  }
}
