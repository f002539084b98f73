/*
 * bUnit tests that render the documentation page, the documentation manager page and the manager
 * component, then drive them with clicks and input and check both the markup and the files on
 * disk. Both classes put JS interop in loose mode and set AssemblyManager.LoadedAssemblies to the
 * module's own assembly before anything renders. ManagerTests writes two Markdown articles into a
 * fresh temporary folder and registers it as source "Proj", next to an empty source "Other". It
 * then renders the manager and selects Proj, so each test starts from that state, and Dispose
 * deletes the folder afterwards.
 */
using Bunit;
using DRATERIA.Documentation.Articles;
using DRATERIA.Documentation.Components.Articles;
using DRATERIA.Documentation.Components.Pages;
using DRATERIA.ExtCore.Infrastructure;
using DRATERIA.Presentation.Component.Tools.Components.MarkDownViewer;

namespace DRATERIA.Documentation.Tests;

public class PageTests : BunitContext
{
    public PageTests()
    {
        // Loose mode makes JS calls that have no setup return defaults instead of throwing. The
        // calls are still recorded, which is what lets the manager tests check
        // JSInterop.Invocations for the alert.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Runs before any render, so the pages see only the assembly that holds ModuleDefinition.
        // Names searched below, such as DocumentationCatalog, are looked up in that assembly.
        AssemblyManager.LoadedAssemblies = new[] { typeof(ModuleDefinition).Assembly };
    }

    /// <summary>
    /// Clicks the first element under the selector whose text starts with the given text, and
    /// throws from First when none does. Matching by prefix lets a caller add a trailing space, as
    /// in "DRATERIA.Documentation ", to skip longer names such as "DRATERIA.Documentation.Tests".
    /// </summary>
    private static void Choose<T>(IRenderedComponent<T> cut, string selector, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.FindAll(selector).First(e => e.TextContent.StartsWith(text)).Click();

    [Fact]
    public void DocumentationPageBrowsesTheModuleApi()
    {
        var cut = Render<Components.Pages.Documentation>();
        Assert.NotNull(cut.Find("a[href='/api-docs/index.html']"));
        Assert.NotNull(cut.Find("a[href='/api-docs-ui/index.html']"));

        // The trailing space is part of the prefix, so only the item whose text continues after
        // the assembly name with a space is chosen.
        Choose(cut, ".oo-apidoc-assemblies .oo-apidoc-item", "DRATERIA.Documentation ");
        cut.Find(".oo-apidoc-search").Input("Catalog");
        Choose(cut, ".oo-apidoc-types .oo-apidoc-item", "DocumentationCatalog");

        // The expected text has the same format that GetMethodSignature produces: the method name,
        // then short parameter type names separated by ", ".
        Assert.Contains(cut.FindAll(".oo-apidoc-type li"), li => li.TextContent == "GetTypes(Assembly, String)");
    }

    [Fact]
    public void ApiBrowserSaysWhenNothingMatchesAndAddsInheritedMembers()
    {
        var cut = Render<Components.Pages.Documentation>();
        Choose(cut, ".oo-apidoc-assemblies .oo-apidoc-item", "DRATERIA.Documentation ");
        cut.Find(".oo-apidoc-search").Input("no such type");
        // A filter that matches nothing must render the explanatory text, not an empty list.
        Assert.Contains("No type matches", cut.Find(".oo-apidoc-types").TextContent);

        cut.Find(".oo-apidoc-search").Input("DocumentationManager");
        // The search text "DocumentationManager" also lists OODocumentationManager, so Choose
        // picks the item by its full starting name.
        Choose(cut, ".oo-apidoc-types .oo-apidoc-item", "OODocumentationManager");
        Assert.Contains("Gestore integrale", cut.Find(".oo-member-help").TextContent);
        // With the checkbox cleared, only declared members are listed. NeedRefreshAsync appears
        // only after the checkbox is set, so it is expected to come from a base type.
        Assert.DoesNotContain(cut.FindAll(".oo-apidoc-type li"), li => li.TextContent == "NeedRefreshAsync()");
        cut.Find(".oo-apidoc-type input[type=checkbox]").Change(true);
        Assert.Contains(cut.FindAll(".oo-apidoc-type li"), li => li.TextContent == "NeedRefreshAsync()");
    }

    [Fact]
    public void DocumentationManagerPageShowsTheManagerInDebugBuilds()
    {
        var cut = Render<DocumentationManager>();
        Assert.NotNull(cut.FindComponent<OODocumentationManager>());
        Assert.Empty(cut.FindAll(".alert-warning"));
    }
}

public sealed class ManagerTests : BunitContext
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder from the Guid.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "docmgr-tests-" + Guid.NewGuid().ToString("N"));
    private readonly IRenderedComponent<OODocumentationManager> _cut;

    public ManagerTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        AssemblyManager.LoadedAssemblies = new[] { typeof(ModuleDefinition).Assembly };
        Directory.CreateDirectory(_root);
        // a.md links to b.md through a doc: link, which LinksInThePreviewOpenArticlesAndApiHelp
        // follows.
        File.WriteAllText(Path.Combine(_root, "a.md"), "# A\n\n[to b](doc:Proj/b.md)");
        File.WriteAllText(Path.Combine(_root, "b.md"), "# Bee");
        var source = DocumentationArticles.CreateProjectSource("Proj", _root);
        // "Other" is an empty folder inside _root, so deleting _root in Dispose removes it too.
        var other = DocumentationArticles.CreateProjectSource("Other", Directory.CreateDirectory(Path.Combine(_root, "other")).FullName);
        _cut = Render<OODocumentationManager>(p => p.Add(m => m.AdditionalSources, new[] { source, other }));
        // Each test begins with Proj selected and its articles listed.
        Click(".oo-docmgr-source", "Proj");
    }

    protected override void Dispose(bool disposing)
    {
        // The base class disposes the rendered components first, and only then is their folder
        // deleted.
        base.Dispose(disposing);
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// With the default empty text, Contains matches any element, so the first match under the
    /// selector is clicked.
    /// </summary>
    private void Click(string selector, string text = "") => _cut.FindAll(selector).First(e => e.TextContent.Contains(text)).Click();

    [Fact]
    public void EditFormatAndSaveWritesTheFile()
    {
        Click(".oo-docmgr-article", "b.md");
        Click(".oo-docmgr-toolbar button", "Edit");
        _cut.Find("textarea").Input("# Bee\n\nText ");
        // Expected file content shows that Bold inserts "**testo**" after the typed "Text ".
        Click("button[title='Bold']");
        Click("button[title='Save article']");

        Assert.Equal("# Bee\n\nText **testo**", File.ReadAllText(Path.Combine(_root, "b.md")));
        Assert.Contains("Saved.", _cut.Find(".oo-docmgr-status").TextContent);

        Click("button[title='Markdown syntax help']");
        Assert.Contains("doc:Source/Folder/Article.md", _cut.Find(".oo-docmgr-side").TextContent);
    }

    [Fact]
    public void CreateThenDeleteWithTwoClicks()
    {
        // The name is typed without an extension, and the created file is c.md, so ".md" is added
        // when it is missing.
        _cut.Find(".oo-docmgr-nav input").Input("c");
        Click("button[title='Create article']");
        var path = Path.Combine(_root, "c.md");
        Assert.True(File.Exists(path));
        Assert.Equal("c.md", _cut.Find(".oo-docmgr-title").TextContent);
        Assert.NotNull(_cut.Find("textarea"));

        // The first click only arms the delete and the file stays. The second click deletes it and
        // drops it from the list.
        Click("button[title='Delete article']");
        Assert.True(File.Exists(path));
        Click("button[title='Delete article']");
        Assert.False(File.Exists(path));
        Assert.DoesNotContain(_cut.FindAll(".oo-docmgr-article"), a => a.TextContent == "c.md");
    }

    [Fact]
    public void AnotherOpenSourceGetsNoButtonsForTheShownArticle()
    {
        Click(".oo-docmgr-article", "b.md");
        // Switching to another source keeps b.md shown but hides its edit buttons. They come back
        // once Proj, the article's own source, is selected again.
        Click(".oo-docmgr-source", "Other");
        Assert.Equal("b.md", _cut.Find(".oo-docmgr-title").TextContent);
        Assert.Empty(_cut.FindAll("button[title='Delete article']"));
        Click(".oo-docmgr-source", "Proj");
        Assert.NotEmpty(_cut.FindAll("button[title='Delete article']"));
    }

    [Fact]
    public void CreatingAnExistingArticleShowsTheError()
    {
        _cut.Find(".oo-docmgr-nav input").Input("b.md");
        Click("button[title='Create article']");
        // The clash is reported through a JS "alert" call, whose first argument carries the
        // message, and the existing file keeps its text.
        Assert.Contains(JSInterop.Invocations, i => i.Identifier == "alert" && ((string)i.Arguments[0]).Contains("already exists"));
        Assert.Equal("# Bee", File.ReadAllText(Path.Combine(_root, "b.md")));
    }

    [Fact]
    public async Task LinksInThePreviewOpenArticlesAndApiHelp()
    {
        Click(".oo-docmgr-article", "a.md");
        // NavigateAsync is called through InvokeAsync so that it runs on the renderer's
        // dispatcher, as a click in the preview would.
        await _cut.InvokeAsync(() => _cut.FindComponent<OOMarkDownView>().Instance.NavigateAsync("doc:Proj/b.md"));
        Assert.Equal("b.md", _cut.Find(".oo-docmgr-title").TextContent);
        Assert.Equal("Bee", _cut.Find(".oo-markdown h1").TextContent);

        // An api: link opens the help for the named type in the side panel instead of an article.
        await _cut.InvokeAsync(() => _cut.FindComponent<OOMarkDownView>().Instance.NavigateAsync("api:DocSource"));
        Assert.Contains("A documentation source", _cut.Find(".oo-docmgr-side").TextContent);
    }
}
