/*
 * Tests for the file-backed article sources in DocumentationArticles and the reflection queries in
 * DocumentationCatalog. ArticlesTests gives each test its own "doc" folder under a unique
 * temporary parent and deletes that parent afterwards. BaseSample and Sample give the catalog a
 * known set of declared and inherited members.
 */
using DRATERIA.Documentation.ApiDoc;
using DRATERIA.Documentation.Articles;

namespace DRATERIA.Documentation.Tests;

public sealed class ArticlesTests : IDisposable
{
    /// <summary>
    /// The root sits one level under a unique parent, so escapes such as "../out.md" or "../doc2"
    /// still land inside that parent, and Dispose removes them with it.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "doc-tests-" + Guid.NewGuid().ToString("N"), "doc");
    private readonly DocSource _source;

    public ArticlesTests()
    {
        Directory.CreateDirectory(_root);
        _source = DocumentationArticles.CreateProjectSource("Proj", _root);
    }

    public void Dispose() => Directory.Delete(Path.GetDirectoryName(_root), true);

    [Fact]
    public void ArticlesAreCreatedListedReadWrittenAndDeleted()
    {
        // Creating "Guide/Setup.md" also creates the Guide folder. The new article opens with a "#
        // Setup" heading taken from the file name, and listings give the relative path with
        // forward slashes.
        DocumentationArticles.CreateArticle(_source, "Guide/Setup.md");
        Assert.Equal(new[] { "Guide/Setup.md" }, DocumentationArticles.GetArticles(_source).Select(a => a.RelativePath));
        Assert.StartsWith("# Setup", DocumentationArticles.ReadArticle(_source, "Guide/Setup.md"));

        DocumentationArticles.WriteArticle(_source, "Guide/Setup.md", "changed");
        Assert.Equal("changed", File.ReadAllText(Path.Combine(_root, "Guide", "Setup.md")));

        DocumentationArticles.DeleteArticle(_source, "Guide/Setup.md");
        Assert.Empty(DocumentationArticles.GetArticles(_source));
    }

    [Fact]
    public void CreatingAnExistingArticleThrows()
    {
        DocumentationArticles.CreateArticle(_source, "A.md");
        Assert.Throws<InvalidOperationException>(() => DocumentationArticles.CreateArticle(_source, "A.md"));
    }

    [Fact]
    public void PathsOutOfTheSourceAreRefused()
    {
        Assert.Throws<InvalidOperationException>(() => DocumentationArticles.WriteArticle(_source, "../out.md", "x"));
        // A sibling folder whose name starts like the root is outside it too.
        Assert.Throws<InvalidOperationException>(() => DocumentationArticles.CreateArticle(_source, "../doc2/x.md"));
        // Reading outside the root returns null instead of throwing as writes do. No file is
        // created outside the root.
        Assert.Null(DocumentationArticles.ReadArticle(_source, "../out.md"));
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(_root), "out.md")));
    }

    [Fact]
    public void ReadOnlySourcesRefuseWrites()
    {
        // A source with canEdit false refuses writes even though its folder exists and is
        // writable.
        var readOnly = DocumentationArticles.CreateProjectSource("Proj", _root, canEdit: false);
        Assert.Throws<InvalidOperationException>(() => DocumentationArticles.WriteArticle(readOnly, "A.md", "x"));

        // The module's own articles are embedded: readable, not editable.
        var embedded = DocumentationArticles.GetSources().Single(s => s.Name == "DRATERIA.Documentation");
        Assert.False(embedded.CanEdit);
        // The embedded syntax article is readable and contains doc: link examples.
        Assert.Contains("doc:", DocumentationArticles.ReadArticle(embedded, "MarkdownSyntax.md"));
        Assert.Throws<InvalidOperationException>(() => DocumentationArticles.DeleteArticle(embedded, "MarkdownSyntax.md"));
    }

    [Fact]
    public void ParseDocLinkSplitsSourceFromArticle()
    {
        // The scheme is matched without regard to case and an optional "//" is accepted. The first
        // path segment is the source and the rest is the article path. Null is returned for
        // another scheme, for a link with no source segment, for an empty article path and for
        // null input.
        Assert.Equal(("Core", "Guide/Setup.md"), DocumentationArticles.ParseDocLink("doc:Core/Guide/Setup.md"));
        Assert.Equal(("Core", "A.md"), DocumentationArticles.ParseDocLink("DOC://Core/A.md"));
        Assert.Null(DocumentationArticles.ParseDocLink("https://example.org/A.md"));
        Assert.Null(DocumentationArticles.ParseDocLink("doc:Intro.md"));
        Assert.Null(DocumentationArticles.ParseDocLink("doc:Core/"));
        Assert.Null(DocumentationArticles.ParseDocLink(null));
    }

    [Fact]
    public void AProjectSourceHidesTheAssemblySourceOfItsName()
    {
        // The source name is compared without regard to case. The project source replaces the
        // embedded source of the same assembly and is placed first in the list.
        var project = DocumentationArticles.CreateProjectSource("drateria.documentation", _root);
        var sources = DocumentationArticles.GetSources(new[] { project });
        Assert.Same(project, sources.Single(s => string.Equals(s.Name, "DRATERIA.Documentation", StringComparison.OrdinalIgnoreCase)));
        Assert.Same(project, sources[0]);
    }
}

public class BaseSample
{
    public int Inherited { get; set; }
    public void InheritedMethod() { }
}

/// <summary>
/// Sample declares one member of each kind, one indexer and one inherited base, so the catalog's
/// filtering can be checked member by member.
/// </summary>
public class Sample : BaseSample
{
    public string Field;
    public event EventHandler Changed;
    public int Count { get; set; }
    /// <summary>
    /// The indexer must not be listed as a property, since the expected declared properties are
    /// only Count.
    /// </summary>
    public int this[int index] => index;
    public void Fill(List<int> values, string name) => Changed?.Invoke(this, EventArgs.Empty);
}

public class CatalogTests
{
    /// <summary>
    /// The module assembly under test, used as the search scope by the catalog tests.
    /// </summary>
    private static readonly System.Reflection.Assembly Module = typeof(DocumentationCatalog).Assembly;

    [Fact]
    public void DocumentedAssembliesIncludeTheModule()
    {
        var info = DocumentationCatalog.GetDocumentedAssemblies().Single(a => a.Name == "DRATERIA.Documentation");
        // An assembly's TypeCount equals the number of types that GetTypes returns with no filter.
        Assert.Equal(DocumentationCatalog.GetTypes(Module).Count, info.TypeCount);
    }

    [Fact]
    public void GetTypesSearchesNamesAndNamespaces()
    {
        // The search text is trimmed and compared without regard to case, and " catalog " matches
        // DocumentationCatalog alone.
        Assert.Equal(new[] { typeof(DocumentationCatalog) }, DocumentationCatalog.GetTypes(Module, " catalog "));
        // A type also matches through its namespace, so "Articles" finds DocSource but not
        // DocumentationCatalog.
        var byNamespace = DocumentationCatalog.GetTypes(Module, "Articles");
        Assert.Contains(typeof(DocSource), byNamespace);
        Assert.DoesNotContain(typeof(DocumentationCatalog), byNamespace);
        // Nested types are left out of the type list.
        Assert.DoesNotContain(DocumentationCatalog.GetTypes(Module), t => t.IsNested);
    }

    [Fact]
    public void GetMembersListsDeclaredOrAlsoInheritedMembers()
    {
        var declared = DocumentationCatalog.GetMembers(typeof(Sample));
        Assert.Equal(new[] { "Count" }, declared.Properties.Select(p => p.Name));
        // Accessor methods such as get_Count and add_Changed do not count as methods, only Fill
        // does.
        Assert.Equal(new[] { "Fill" }, declared.Methods.Select(m => m.Name));
        Assert.Equal("Changed", declared.Events.Single().Name);
        Assert.Equal("Field", declared.Fields.Single().Name);

        var all = DocumentationCatalog.GetMembers(typeof(Sample), includeInherited: true);
        // Inherited members follow the declared ones. System.Object members such as ToString are
        // not included, because the lists must match exactly.
        Assert.Equal(new[] { "Count", "Inherited" }, all.Properties.Select(p => p.Name));
        Assert.Equal(new[] { "Fill", "InheritedMethod" }, all.Methods.Select(m => m.Name));
    }

    [Fact]
    public void GetMethodSignatureShowsShortParameterTypes()
    {
        // Generic parameter types show their short reflection name with the arity suffix, here
        // "List`1". A null method gives an empty string.
        Assert.Equal("Fill(List`1, String)", DocumentationCatalog.GetMethodSignature(typeof(Sample).GetMethod("Fill")));
        Assert.Equal("", DocumentationCatalog.GetMethodSignature(null));
    }
}
