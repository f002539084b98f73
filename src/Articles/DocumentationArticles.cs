/*
 * Manages markdown documentation grouped into sources, each either a folder on disk or the .md
 * resources embedded in an assembly. GetSources merges caller-supplied project sources with one
 * source per documented assembly from DocumentationCatalog. A folder next to the assembly's
 * project or in an Extensions folder makes that source editable; without one, embedded resources
 * make it read only. Reads go through either backing store, while writes, creates and deletes
 * first pass EnsureEditable and then ResolvePath, which keeps every file operation inside the
 * source's root folder.
 */
using System.Diagnostics;
using System.Reflection;

namespace DRATERIA.Documentation.Articles;
public sealed class DocArticleInfo
{
  public string RelativePath { get; init; } // "folder/Sub/Article.md"
  /// <summary>
  /// Separators are normalized before taking the file name, so "folder/Sub/Article.md" yields
  /// "Article.md"; a null path yields "".
  /// </summary>
  public string Name => Path.GetFileName(RelativePath?.Replace('/', Path.DirectorySeparatorChar) ?? "");
}

/// <summary>
/// A documentation source = a named set of articles (e.g. the platform docs and each installed extension).
/// File-based sources live in a real folder and are writable/deletable; embedded sources are read only.
/// </summary>
public sealed class DocSource
{
  public string Name { get; init; }
  public string RootPath { get; init; } // file-based: doc folder (null for embedded sources)
  public Assembly Assembly { get; init; } // embedded/API: single source
  public bool CanEdit { get; init; }
  public bool IsProject { get; init; } // user documentation project opened from disk

}

public static class DocumentationArticles
{
  public const string DocFolderName = "doc";
  public const string DocScheme = "doc:";
  public const string ApiScheme = "api:";

  #region Sources

  /// <summary>
  /// Every assembly that ships documented types and documentation content. CanEdit is true when the
  /// original source folder with its .md files is found for the assembly being loaded.
  /// </summary>
  public static IReadOnlyList<DocSource> GetSources(IEnumerable<DocSource> additionalSources = null)
  {
    var result = new List<DocSource>();
    if (additionalSources != null)
      result.AddRange(additionalSources.Where(s => s != null));
    foreach (var assemblyInfo in ApiDoc.DocumentationCatalog.GetDocumentedAssemblies())
    {
      var source = CreateAssemblySource(assemblyInfo.Assembly, assemblyInfo.Name);
      // Caller-supplied sources are added first, so an assembly source is skipped whenever one of
      // them already uses its name (case-insensitive).
      if (source == null || result.Any(s => string.Equals(s.Name, source.Name, StringComparison.OrdinalIgnoreCase)))
        continue;

      result.Add(source);
    }

    // Project sources sort before all others (key 0 versus 1); within each group they are ordered
    // by name.
    return result.OrderBy(s => !s.IsProject ? 1 : 0).ThenBy(s => s.Name, StringComparer.OrdinalIgnoreCase).ToList();
  }

  public static DocSource CreateProjectSource(string name, string folder, bool canEdit = true)
  {
    if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(folder))
      return null;

    // Only the name is trimmed; the folder is kept as given.
    return new DocSource { Name = name.Trim(), RootPath = folder, CanEdit = canEdit, IsProject = true };
  }

  /// <summary>
  /// Prefer the original source folder (found next to the loaded assembly) so articles can be edited;
  /// otherwise the embedded resources the developer shipped, which are read only.
  /// </summary>
  private static DocSource CreateAssemblySource(Assembly assembly, string name)
  {
    var sourceFolder = GetSourceDocFolder(assembly);
    if (sourceFolder != null)
      return new DocSource { Name = name, RootPath = sourceFolder, Assembly = assembly, CanEdit = true };

    // Any() enumerates the resource names here, so an assembly with no matching .md resources
    // yields no source at all.
    if (GetEmbeddedNames(assembly).Any())
      return new DocSource { Name = name, Assembly = assembly, CanEdit = false };

    return null;
  }

  private static string GetSourceDocFolder(Assembly assembly)
  {
    try
    {
      var assemblyName = assembly?.GetName().Name;
      var location = assembly?.Location;
      if (string.IsNullOrEmpty(location) || string.IsNullOrEmpty(assemblyName))
        return null;

      var binSegment = Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar;
      // Takes the first "\bin\" segment. Example: "C:\src\Foo\bin\Debug\Foo.dll" for assembly Foo
      // gives project folder "C:\src\Foo", whose name matches, so "C:\src\Foo\doc" is used if it
      // exists.
      var binIndex = location.IndexOf(binSegment, StringComparison.OrdinalIgnoreCase);
      if (binIndex >= 0)
      {
        var projectFolder = location.Substring(0, binIndex);
        if (string.Equals(Path.GetFileName(projectFolder), assemblyName, StringComparison.OrdinalIgnoreCase))
        {
          var candidate = Path.Combine(projectFolder, DocFolderName);
          if (Directory.Exists(candidate))
            return candidate;
        }
      }

      // Installed extensions: Extensions/<Name>/doc in the base directory or one of its parents.
      var current = new DirectoryInfo(AppContext.BaseDirectory);
      // Walks up from the base directory to the drive root, returning the first existing
      // Extensions/<assembly name>/doc folder.
      while (current != null)
      {
        var candidate = Path.Combine(current.FullName, "Extensions", assemblyName, DocFolderName);
        if (Directory.Exists(candidate))
          return candidate;
        current = current.Parent;
      }

      return null;
    }
    catch (NotSupportedException) // dynamic assemblies
    {
      return null;
    }
  }

  private static string EmbeddedPrefix(Assembly assembly)
  {
    // Shared by listing and reading: GetEmbeddedNames strips this prefix and ReadArticle puts it
    // back, so article paths round-trip between the two.
    return assembly.GetName().Name + ".doc.";
  }

  private static IEnumerable<string> GetEmbeddedNames(Assembly assembly)
  {
    if (assembly == null)
      return Enumerable.Empty<string>();

    try
    {
      var prefix = EmbeddedPrefix(assembly);
      return assembly.GetManifestResourceNames()
        .Where(n => n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                    n.EndsWith(".md", StringComparison.OrdinalIgnoreCase))
        .Select(n => n.Substring(prefix.Length));
    }
    catch (Exception ex)
    {
      Trace.TraceWarning("DocumentationArticles: cannot enumerate embedded docs of '" + assembly.FullName + "': " + ex.Message);
      return Enumerable.Empty<string>();
    }
  }

  #endregion Sources

  #region Articles

  public static IReadOnlyList<DocArticleInfo> GetArticles(DocSource source)
  {
    if (source == null)
      return Array.Empty<DocArticleInfo>();

    // A RootPath always takes precedence over the assembly, even when both are set.
    if (source.RootPath != null)
    {
      if (!Directory.Exists(source.RootPath))
        return Array.Empty<DocArticleInfo>();

      return Directory.EnumerateFiles(source.RootPath, "*.md", SearchOption.AllDirectories)
        .Select(f => new DocArticleInfo { RelativePath = Path.GetRelativePath(source.RootPath, f).Replace(Path.DirectorySeparatorChar, '/') })
        .OrderBy(a => a.RelativePath, StringComparer.OrdinalIgnoreCase)
        .ToList();
    }

    return GetEmbeddedNames(source.Assembly)
      .Select(n => new DocArticleInfo { RelativePath = n })
      .OrderBy(a => a.RelativePath, StringComparer.OrdinalIgnoreCase)
      .ToList();
  }

  public static string ReadArticle(DocSource source, string relativePath)
  {
    try
    {
      // Any failure, including ResolvePath rejecting an empty or out-of-root path, is caught below
      // and turns into a logged null, the same result as a missing article.
      if (source?.RootPath != null)
      {
        var path = ResolvePath(source, relativePath);
        return File.Exists(path) ? File.ReadAllText(path) : null;
      }

      if (source?.Assembly != null)
      {
        using var stream = source.Assembly.GetManifestResourceStream(EmbeddedPrefix(source.Assembly) + relativePath);
        if (stream == null)
          return null;
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
      }
    }
    catch (Exception ex)
    {
      Trace.TraceWarning($"DocumentationArticles: cannot read '{source?.Name}/{relativePath}': {ex.Message}");
    }

    return null;
  }

  public static void WriteArticle(DocSource source, string relativePath, string content)
  {
    EnsureEditable(source);
    var path = ResolvePath(source, relativePath);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    // Overwrites any existing file and creates missing subfolders; null content writes an empty
    // file.
    File.WriteAllText(path, content ?? "");
  }

  public static void CreateArticle(DocSource source, string relativePath)
  {
    EnsureEditable(source);
    var path = ResolvePath(source, relativePath);
    if (File.Exists(path))
      throw new InvalidOperationException($"Article '{relativePath}' already exists in '{source.Name}'.");
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    // The new file starts with a heading from its file name: "guide/Intro.md" gets "# Intro"
    // followed by a blank line.
    File.WriteAllText(path, "# " + Path.GetFileNameWithoutExtension(path) + Environment.NewLine + Environment.NewLine);
  }

  public static void DeleteArticle(DocSource source, string relativePath)
  {
    EnsureEditable(source);
    var path = ResolvePath(source, relativePath);
    // Deleting a missing article does nothing.
    if (File.Exists(path))
      File.Delete(path);
  }

  /// <summary>Parses "doc:Source/Article.md" into (source, article); null when the href is not a doc link.</summary>
  public static (string source, string article)? ParseDocLink(string href)
  {
    if (href == null || !href.StartsWith(DocScheme, StringComparison.OrdinalIgnoreCase))
      return null;

    // Leading slashes after the scheme are ignored. Example: "doc:Core/guide/Intro.md" gives idx 4
    // and ("Core", "guide/Intro.md").
    var rest = href.Substring(DocScheme.Length).TrimStart('/');
    var idx = rest.IndexOf('/');
    // Rejects a missing separator ("doc:Intro.md"), an empty source name ("doc:/x") and an empty
    // article ("doc:Core/").
    if (idx <= 0 || idx == rest.Length - 1)
      return null;

    return (rest.Substring(0, idx), rest.Substring(idx + 1));
  }

  private static void EnsureEditable(DocSource source)
  {
    // Embedded sources have no RootPath, so they always fail here regardless of CanEdit.
    if (source == null || !source.CanEdit || source.RootPath == null)
      throw new InvalidOperationException("Documentation source '" + source?.Name + "' is read only.");
  }

  private static string ResolvePath(DocSource source, string relativePath)
  {
    if (string.IsNullOrWhiteSpace(relativePath))
      throw new ArgumentException("Article path is required.", nameof(relativePath));

    var full = Path.GetFullPath(Path.Combine(source.RootPath, relativePath.Replace('/', Path.DirectorySeparatorChar)));
    // Root is normalized to exactly one trailing separator, so a sibling folder such as "C:\docs2"
    // cannot pass as being inside "C:\docs".
    var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(source.RootPath)) + Path.DirectorySeparatorChar;
    // Example: root "C:\docs" with "../x.md" resolves to "C:\x.md", which does not start with
    // "C:\docs\" and is rejected.
    if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
      throw new InvalidOperationException("Invalid article path '" + relativePath + "'.");

    return full;
  }

  #endregion Articles
}
