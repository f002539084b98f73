using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRATERIA.Core.Internal;
using DRATERIA.Core.Interfaces;
using DRATERIA.Core.Enums;
using DRATERIA.Presentation.Component.Base;
using DRATERIA.Presentation.Component.Base.Components.Documentation;
using DRATERIA.Presentation.Component.Tools.Components.CodeEditor;
using DRATERIA.Presentation.Component.Tools.Components.MarkDownViewer;
using DRATERIA.Documentation.ApiDoc;
using DRATERIA.Documentation.Articles;

namespace DRATERIA.Documentation.Components.Articles;

/// <summary>
/// Gestore integrale degli articoli di documentazione (<see cref="DocumentationArticles"/>).
/// A sinistra le sorgenti e i loro articoli, al centro il documento in lettura o
/// modifica, a destra (a richiesta) la guida markdown o la guida di un'API.
/// In modifica c'è una barra di formattazione (markdown) oltre ai pulsanti. Supporta link
/// incrociati: un link verso un'API (<c>api:</c>) apre <see cref="OOMemberHelp"/> e
/// un link verso un articolo (<c>doc:</c>) apre l'articolo referenziato.
/// Un pulsante sopra l'editor mostra la sintassi markdown.
/// </summary>
public class OODocumentationManager : ControlBase
{
    /// <summary>
    /// Sorgenti aggiuntive da fondere ai sorgenti di sistema.
    /// </summary>
    [Parameter]
    public IReadOnlyList<DocSource> AdditionalSources { get; set; }

    /// <summary>
    /// Sources listed in the left column. OnInitialized fills this list once from GetSources, and
    /// nothing in this class reads it again, so a later change to AdditionalSources is not picked
    /// up. HandleLinkAsync and ToggleSyntaxHelpAsync also search it by name.
    /// </summary>
    private IReadOnlyList<DocSource> _sources = Array.Empty<DocSource>();
    /// <summary>
    /// Articles of _openSource only. ToggleSource clears it when that source is collapsed, and it
    /// is reloaded after a source switch, a create or a delete, so the left column always lists the
    /// expanded source.
    /// </summary>
    private IReadOnlyList<DocArticleInfo> _articles = Array.Empty<DocArticleInfo>();

    /// <summary>
    /// This is the source expanded in the left column. Save, create, delete and the edit buttons
    /// act on it. Collapsing it, or opening another source than the article's, hides those buttons
    /// while the article stays displayed.
    /// </summary>
    private DocSource _openSource;
    /// <summary>
    /// Source of the displayed article. It can differ from _openSource when the user expands
    /// another source while an article stays on screen. The edit, save and delete gates compare the
    /// two fields so that a write never reaches a source the article does not belong to.
    /// </summary>
    private DocSource _articleSource;
    /// <summary>
    /// Relative path of the displayed article, with null meaning no article. It drives the toolbar
    /// title, whether any buttons appear, the active row in the list, and whether the body shows
    /// the hint, the editor or the viewer. DeleteArticleAsync sets it back to null.
    /// </summary>
    private string _articlePath;
    /// <summary>
    /// Markdown of the displayed article. In edit mode it only seeds the editor's Code parameter;
    /// the text being typed stays in the editor until AcquireCodeChanges copies it back here.
    /// </summary>
    private string _content;
    /// <summary>
    /// True while the body shows the OOCodeEditor instead of the rendered view. It also enables the
    /// formatting bar, the save button and the link pickers.
    /// </summary>
    private bool _editMode;
    /// <summary>
    /// Arms the two-click delete: the first click sets it and the second click deletes. Loading an
    /// article, toggling a source or toggling edit mode resets it, so a pending confirmation never
    /// carries over to another article.
    /// </summary>
    private bool _confirmDelete;
    /// <summary>
    /// Name typed in the new-article box under an editable source. CreateArticleAsync sets it back
    /// to null after a successful create.
    /// </summary>
    private string _newArticleName;
    /// <summary>
    /// Feedback shown in the toolbar after a save. LoadArticleAsync clears it, so the message lasts
    /// only until another article is opened.
    /// </summary>
    private string _statusMessage;

    /// <summary>
    /// Which link picker is open above the editor. The body shows a picker only while _editMode is
    /// also true, and leaving edit mode sets this back to None.
    /// </summary>
    private PickerKind _picker;
    /// <summary>
    /// None hides both pickers, Api shows the type search, and Doc lists the articles of every
    /// source.
    /// </summary>
    internal enum PickerKind { None, Api, Doc }

    /// <summary>
    /// Editor instance captured when the editor is rendered. Nothing in this class sets it back to
    /// null, so the null checks only cover the time before an editor has first been rendered.
    /// </summary>
    private OOCodeEditor _editor;
    /// <summary>
    /// Text of the type search in the API picker. It is never null because SetApiSearch turns null
    /// into an empty string.
    /// </summary>
    private string _apiSearch = "";
    /// <summary>
    /// Help shown in the right panel. A non-null value opens the OOMemberHelp panel, unless the
    /// syntax help is visible, which takes precedence.
    /// </summary>
    private XmlDocumentationReader.MemberHelp _apiHelp;
    /// <summary>
    /// Type passed as Context to OOMemberHelp. It is set only when an api: link names a bare type,
    /// and it stays null for documentation-id links.
    /// </summary>
    private Type _apiContext;

    /// <summary>
    /// Nome dell'articolo con la guida alla sintassi markdown (vedi
    /// <c>MarkdownSyntax.md</c> nelle risorse documentation).
    /// </summary>
    private const string SyntaxHelpArticle = "MarkdownSyntax.md";

    /// <summary>
    /// Whether the right panel shows the markdown syntax guide. _syntaxHelp caches the guide text,
    /// or the not-found message, after the first opening.
    /// </summary>
    private bool _syntaxHelpVisible;
    private string _syntaxHelp;

    public override bool RenderAlways => true;

    // ------------------------------------------------------------------ init

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        // The base initialization runs before the sources are loaded, so that the first render
        // already has the source list.
        base.OnInitialized();
        RefreshSources();
    }

    private void RefreshSources()
    {
        // DocumentationArticles.GetSources merges AdditionalSources with the system sources; the
        // parameter is read here only.
        _sources = DocumentationArticles.GetSources(AdditionalSources);
    }

    // ---------------------------------------------------------- navigazione

    private void ToggleSource(DocSource source)
    {
        // Clicking the source that is already open collapses it. Clicking any other source expands
        // that one instead, so at most one source is expanded at a time.
        if (_openSource == source)
        {
            _openSource = null;
            // The displayed article is not cleared here. It stays on screen, but its buttons
            // disappear because _openSource no longer equals _articleSource.
            _articles = Array.Empty<DocArticleInfo>();
        }
        else
        {
            _openSource = source;
            // Only the expanded source's articles are loaded; collapsed sources are never queried
            // for the left column.
            _articles = DocumentationArticles.GetArticles(source);
        }
        // Any armed delete is cancelled, so the confirmation does not survive a change of context.
        _confirmDelete = false;
        StateHasChanged();
    }

    /// <summary>
    /// Rows in the left column belong to the expanded source, so the click loads the article from
    /// _openSource.
    /// </summary>
    private async Task SelectArticleAsync(DocArticleInfo article)
    {
        await LoadArticleAsync(_openSource, article.RelativePath);
    }

    private async Task LoadArticleAsync(DocSource source, string relativePath)
    {
        // A null source or an empty path is ignored, which leaves the current article and all
        // state unchanged.
        if (source == null || string.IsNullOrEmpty(relativePath)) return;

        // A doc: link can point into a source that is not expanded. That source is opened and its
        // list is loaded, so the new article shows as active and its own source's buttons become
        // available.
        if (_openSource != source)
        {
            _openSource = source;
            _articles = DocumentationArticles.GetArticles(source);
        }

        _articleSource = source;
        _articlePath = relativePath;
        // A null read result becomes an empty string, so the viewer and the editor always get a
        // string.
        _content = DocumentationArticles.ReadArticle(source, relativePath) ?? "";
        // Opening an article always starts in view mode with no picker, no armed delete and no
        // status. Editor text that has not been saved is not read back before this, so those edits
        // are not kept.
        _editMode = false;
        _picker = PickerKind.None;
        _confirmDelete = false;
        _statusMessage = null;
        // NeedRefreshAsync is called only after every field is set, so the next render sees a
        // consistent state.
        await NeedRefreshAsync();
    }

    // --------------------------------------------------------- modifica/salva

    private async Task ToggleEditAsync()
    {
        // The button toggles between edit mode and view mode.
        if (_editMode)
        {
            // uscendo riprende il testo dall'editor
            if (_editor != null)
            {
                // Leaving edit mode pulls the typed text back. If the editor returns null, the
                // previous _content is kept.
                string code = await _editor.AcquireCodeChanges();
                _content = code ?? _content;
            }
            _editMode = false;
            // The pickers exist only inside edit mode, so leaving edit mode also closes them.
            _picker = PickerKind.None;
        }
        else
        {
            // Entering edit mode makes BuildRenderTree render the OOCodeEditor with _content as
            // its Code.
            _editMode = true;
        }
        _confirmDelete = false;
        await NeedRefreshAsync();
    }

    private async Task SaveAsync()
    {
        // The `!= true` test also rejects a null _openSource. Save, create and delete only act on
        // an expanded, editable source, and save and delete only on the article's own source.
        if (_openSource?.CanEdit != true || _openSource != _articleSource || _articlePath == null) return;
        // The same gate as the buttons: an editable open source that is the article's own source,
        // with an article selected.
        try
        {
            // The editor text is copied into _content before writing, so the save stores what is
            // on screen, not what was loaded.
            if (_editor != null)
            {
                string code = await _editor.AcquireCodeChanges();
                _content = code ?? _content;
            }
            DocumentationArticles.WriteArticle(_openSource, _articlePath, _content);
            // The status message is set only after WriteArticle returns. A thrown error skips it
            // and goes to ManageErrorAsync.
            _statusMessage = PrimitiveElement.LR("Saved.", "Salvato.").ToString();
        }
        catch (Exception error)
        {
            // Errors are passed to ManageErrorAsync, and the refresh below runs whether the save
            // succeeded or failed.
            await ManageErrorAsync(error);
        }
        await NeedRefreshAsync();
    }

    private async Task CreateArticleAsync()
    {
        // Create needs only an editable open source and a name that is not blank; no article has
        // to be selected.
        if (_openSource?.CanEdit != true || string.IsNullOrWhiteSpace(_newArticleName)) return;
        try
        {
            // The name is trimmed and gets .md appended unless it already ends with it, ignoring
            // case. For example " intro " becomes "intro.md", while "Notes.MD" is kept as it is.
            string name = _newArticleName.Trim();
            if (!name.EndsWith(".md", StringComparison.OrdinalIgnoreCase)) name += ".md";
            DocumentationArticles.CreateArticle(_openSource, name);
            // The list is reloaded before the load call so that the new article appears in the
            // left column and can be matched as active.
            _articles = DocumentationArticles.GetArticles(_openSource);
            _newArticleName = null;
            // LoadArticleAsync sets _editMode to false. The next line must come after it so that
            // the new article opens straight in the editor.
            await LoadArticleAsync(_openSource, name);
            _editMode = true;
        }
        catch (Exception error)
        {
            await ManageErrorAsync(error);
        }
        await NeedRefreshAsync();
    }

    private async Task DeleteArticleAsync()
    {
        // The same gate as save: delete acts only on the article of the expanded editable source.
        if (_openSource?.CanEdit != true || _openSource != _articleSource || _articlePath == null) return;
        // The first click only arms the confirmation and refreshes, which turns the button label
        // into a question; the delete happens on the second click.
        if (!_confirmDelete)
        {
            _confirmDelete = true;
            await NeedRefreshAsync();
            return;
        }
        try
        {
            // After the delete the list is reloaded and the path and content are cleared, so the
            // body falls back to the hint. _articleSource is left as it was.
            DocumentationArticles.DeleteArticle(_openSource, _articlePath);
            _articles = DocumentationArticles.GetArticles(_openSource);
            _articlePath = null;
            _content = null;
            _editMode = false;
            _confirmDelete = false;
        }
        catch (Exception error)
        {
            // If the delete throws, the article stays selected and the confirmation stays armed,
            // so the next click retries the delete.
            await ManageErrorAsync(error);
        }
        await NeedRefreshAsync();
    }

    // ------------------------------------------------------ link/preview/api

    private async Task HandleLinkAsync(string href)
    {
        // Empty hrefs are ignored. Anything that is neither a doc: nor an api: link is also
        // dropped by this method.
        if (string.IsNullOrEmpty(href)) return;

        // Link alla documentazione: doc:Sorgente/percorso/Articolo.md
        var docLink = DocumentationArticles.ParseDocLink(href);
        // When ParseDocLink yields a value, its source part is matched against the source names
        // ignoring case. A name with no matching source does nothing, and the method still returns
        // without trying the api: branch.
        if (docLink.HasValue)
        {
            DocSource source = _sources.FirstOrDefault(
                s => string.Equals(s.Name, docLink.Value.source, StringComparison.OrdinalIgnoreCase));
            if (source != null) await LoadArticleAsync(source, docLink.Value.article);
            return;
        }

        // Link ad API: api:T:Tipo | api:M:Tipo.Membro | api:Tipo
        if (href.StartsWith(DocumentationArticles.ApiScheme, StringComparison.OrdinalIgnoreCase))
        {
            // The scheme prefix is cut off by its length. For example "api:T:Ns.Type" passes on
            // "T:Ns.Type", and the side panel is then redrawn.
            ResolveApiLink(href[DocumentationArticles.ApiScheme.Length..]);
            await NeedRefreshAsync();
        }
    }

    private void ResolveApiLink(string target)
    {
        // The previous help is cleared first, so a target that cannot be resolved leaves the panel
        // closed instead of showing the old entry. Syntax help is hidden because the right panel
        // shows only one thing at a time.
        _apiHelp = null;
        _apiContext = null;
        _syntaxHelpVisible = false;

        // A blank target after the scheme leaves both help fields null.
        if (string.IsNullOrWhiteSpace(target)) return;
        target = target.Trim();

        // formato documentation-id con prefisso: T:Tipo, M:Tipo.Membro(tipi)
        if (target.Length > 2 && target[1] == ':')
        {
            // A documentation id has a single-letter kind before a colon, such as "T:Ns.Type" or
            // "M:Ns.Type.Member", so the check is a length above 2 with ':' at index 1. The help
            // is fetched by id, with no type context.
            _apiHelp = XmlDocumentationReader.GetHelpById(target);
            _apiContext = null;
            return;
        }

        // Solo nome di tipo (anche qualificato con namespace)
        Type type = XmlDocumentationReader.FindTypeByName(target);
        // Otherwise the target is treated as a type name. If no type is found, _apiHelp stays null
        // and no panel opens.
        if (type != null)
        {
            _apiHelp = XmlDocumentationReader.GetHelp(type);
            _apiContext = type;
        }
    }

    /// <summary>
    /// Called by the OnClose of OOMemberHelp. It clears both fields, so the render drops the right
    /// panel.
    /// </summary>
    private void CloseApiHelp()
    {
        _apiHelp = null;
        _apiContext = null;
        StateHasChanged();
    }

    // ------------------------------------------------- formattazione markdown

    private async Task WrapAsync(string prefix, string suffix, string placeholder)
    {
        // The formatting buttons are no-ops until the editor has been captured. The editor places
        // prefix and suffix around the selection, and the placeholder is passed along for when
        // there is no selection.
        if (_editor != null) await _editor.WrapSelectionAsync(prefix, suffix, placeholder);
    }

    private async Task InsertTableAsync()
    {
        // Inserts a two-column, one-row markdown table with Italian header text, starting on a new
        // line.
        if (_editor != null)
            await _editor.InsertTextAsync(
                "\n| Colonna 1 | Colonna 2 |\n|-----------|-----------|\n| valore | valore |\n");
    }

    /// <summary>
    /// Mostra/nasconde la sintassi markdown: la legge dall'articolo
    /// <c>MarkdownSyntax.md</c> delle risorse documentation (lazy, scoperto per
    /// nome nella sorgente di questa assembly) e la riporta in panel di destra.
    /// </summary>
    private async Task ToggleSyntaxHelpAsync()
    {
        // The same button opens and closes the guide; closing keeps the cached text.
        if (_syntaxHelpVisible)
        {
            _syntaxHelpVisible = false;
        }
        else
        {
            // The guide is read once and cached. The fallback message is cached too, so a missing
            // article is not looked for again.
            if (_syntaxHelp == null)
            {
                // The guide is looked up in the source whose name equals this component's assembly
                // name, ignoring case. If that source is absent, the not-found message is used.
                DocSource source = _sources.FirstOrDefault(
                    s => string.Equals(s.Name, GetType().Assembly.GetName().Name,
                        StringComparison.OrdinalIgnoreCase));
                _syntaxHelp = (source == null
                    ? null
                    : DocumentationArticles.ReadArticle(source, SyntaxHelpArticle))
                    ?? PrimitiveElement.LR(
                        "Syntax guide not available (article MarkdownSyntax.md not found).",
                        "Guida alla sintassi non disponibile (articolo MarkdownSyntax.md non trovato).")
                            .ToString();
            }
            // Opening the guide clears the API help. The render would show the guide first anyway,
            // but clearing avoids an old API entry reappearing when the guide is closed.
            _syntaxHelpVisible = true;
            _apiHelp = null;
            _apiContext = null;
        }
        await NeedRefreshAsync();
    }

    // ----------------------------------------------------- picker api / doc

    private void TogglePicker(PickerKind kind)
    {
        // Clicking the active picker's button closes it, and clicking the other button switches to
        // that picker. For example, Api followed by Api gives None, and Api followed by Doc gives
        // Doc.
        _picker = _picker == kind ? PickerKind.None : kind;
        StateHasChanged();
    }

    private void SetApiSearch(string value)
    {
        // Called on every keystroke, so ApiSearchResults is evaluated again on the next render.
        _apiSearch = value ?? "";
        StateHasChanged();
    }

    /// <summary>
    /// Evaluated on each render while the API picker is open. Fewer than 2 characters after
    /// trimming gives no results. Otherwise every documented assembly is searched and the results
    /// are capped at 30 types in assembly order, with ToList so the loop in the render runs the
    /// query once.
    /// </summary>
    private IEnumerable<Type> ApiSearchResults
    {
        get
        {
            string search = _apiSearch?.Trim();
            if (string.IsNullOrEmpty(search) || search.Length < 2)
                return Enumerable.Empty<Type>();
            return DocumentationCatalog.GetDocumentedAssemblies()
                .SelectMany(a => DocumentationCatalog.GetTypes(a.Assembly, search))
                .Take(30)
                .ToList();
        }
    }

    private async Task InsertApiLinkAsync(Type type)
    {
        // Does nothing without a type or a captured editor.
        if (type == null || _editor == null) return;
        // Inserts a link whose target is a T: documentation id. For example, type Foo in namespace
        // A.B gives "[Foo](api:T:A.B.Foo)", which ResolveApiLink later resolves through
        // GetHelpById.
        await _editor.InsertTextAsync($"[{type.Name}](api:T:{type.FullName})");
        // The picker closes after each insert, so inserting several links means reopening it each
        // time.
        _picker = PickerKind.None;
        await NeedRefreshAsync();
    }

    private async Task InsertDocLinkAsync(DocSource source, DocArticleInfo article)
    {
        // Does nothing if the source, the article or the editor is missing.
        if (source == null || article == null || _editor == null) return;
        // Inserts "[Name](doc:Source/RelativePath)", the form that HandleLinkAsync passes to
        // ParseDocLink and resolves against _sources by name.
        await _editor.InsertTextAsync(
            $"[{article.Name}](doc:{source.Name}/{article.RelativePath})");
        _picker = PickerKind.None;
        await NeedRefreshAsync();
    }

    // ------------------------------------------------------------------ UI

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Builds the whole UI from the fields, in order: scoped styles, the source and article
        // column, the main column (toolbar, formatting bar, pickers, body) and an optional right
        // panel. Each builder call has a fixed sequence number, and these must stay unique and
        // unchanged when markup is added so that the diff matches elements between renders.
        __builder.AddMarkupContent(0, "<style>\n    .oo-docmgr { display: flex; height: 75vh; min-height: 460px; border: 1px solid #dee2e6; font-size: .8rem; }\n    .oo-docmgr-col { display: flex; flex-direction: column; min-height: 0; }\n    .oo-docmgr-nav { width: 290px; min-width: 240px; border-right: 1px solid #dee2e6; background: #f8f9fc; overflow: auto; }\n    .oo-docmgr-main { flex: 1 1 auto; min-width: 0; }\n    .oo-docmgr-side { width: 330px; min-width: 280px; border-left: 1px solid #dee2e6; background: #f8f9fc; overflow: auto; padding: 6px; }\n    .oo-docmgr-source { padding: 4px 8px; cursor: pointer; display: flex; align-items: center; gap: 5px; font-weight: 600; color: #4e73df; }\n    .oo-docmgr-source:hover { background: #eaecf4; }\n    .oo-docmgr-source .fas { font-size: .58rem; width: 10px; color: #9aa0ad; }\n    .oo-docmgr-source-badge { margin-left: auto; font-weight: 400; font-size: .62rem; color: #b7b9cc; }\n    .oo-docmgr-article { padding: 2px 8px 2px 24px; cursor: pointer; }\n    .oo-docmgr-article:hover { background: #eaecf4; }\n    .oo-docmgr-article.active { background: #4e73df; color: #fff; }\n    .oo-docmgr-toolbar { flex: 0 0 auto; display: flex; align-items: center; gap: 4px; padding: 5px 8px; border-bottom: 1px solid #dee2e6; background: #fff; flex-wrap: wrap; }\n    .oo-docmgr-title { font-weight: 700; margin-right: auto; overflow: hidden; text-overflow: ellipsis; white-space: nowrap; }\n    .oo-docmgr-body { flex: 1 1 auto; overflow: auto; min-height: 0; padding: 8px; }\n    .oo-docmgr-picker { border: 1px solid #d1d3e2; border-radius: 4px; background: #fff; padding: 6px; margin-bottom: 6px; }\n    .oo-docmgr-picker-list { max-height: 160px; overflow: auto; border: 1px solid #eaecf4; border-radius: 3px; margin-top: 4px; }\n    .oo-docmgr-picker-item { padding: 1px 6px; cursor: pointer; font-size: .74rem; }\n    .oo-docmgr-picker-item:hover { background: #eef2ff; }\n    .oo-docmgr-status { font-size: .7rem; color: #1cc88a; }\n    /* toolbar di formattazione markdown (modalità modifica) */\n    .oo-docmgr-mdbar { flex: 0 0 auto; display: flex; align-items: center; gap: 2px; padding: 3px 8px; border-bottom: 1px solid #dee2e6; background: #fbfbfe; flex-wrap: wrap; }\n    .oo-docmgr-mdbtn { border: 1px solid #d1d3e2; border-radius: 3px; background: #fff; color: #4e5464; cursor: pointer; min-width: 26px; height: 24px; padding: 0 5px; font-size: .72rem; }\n    .oo-docmgr-mdbtn:hover { background: #eaecf4; }\n    .oo-docmgr-mdsep { width: 1px; height: 18px; background: #d1d3e2; margin: 0 3px; }\n</style>\n\n");
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "oo-docmgr");
        // Left column: one header per source, with the article rows under the expanded one only.
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "oo-docmgr-col oo-docmgr-nav");
        foreach (var s in _sources)
        {
            // Only the source equal to _openSource is expanded, which is also what the chevron
            // direction shows.
            bool expanded = _openSource == s;
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "oo-docmgr-source");
            // Each header captures its own source, so a click toggles that source.
            __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(7, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ToggleSource(s)));
            // The tooltip shows the source's root path. A null RootPath is taken as embedded
            // resources and labelled read-only instead.
            __builder.AddAttribute(8, "title", s.RootPath ?? PrimitiveElement.LR("Embedded resources (read only)", "Risorse embedded (sola lettura)").ToString());
            __builder.OpenElement(9, "i");
            __builder.AddAttribute(10, "class", "fas fa-chevron-" + (expanded ? "down" : "right"));
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\n                ");
            __builder.OpenElement(12, "span");
            __builder.AddContent(13, s.Name);
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\n                ");
            __builder.OpenElement(15, "span");
            __builder.AddAttribute(16, "class", "oo-docmgr-source-badge");
            // Badge priority: project first, then read-only for sources that are not editable, and
            // empty for editable sources that are not projects.
            __builder.AddContent(17, s.IsProject ? (object)PrimitiveElement.LR("project", "progetto") : !s.CanEdit ? (object)PrimitiveElement.LR("read only", "sola lettura") : "");
            __builder.CloseElement();
            __builder.CloseElement();
            if (expanded)
            {
                // Rows come from _articles, which belongs to _openSource, so they match the
                // expanded source.
                foreach (var a in _articles)
                {
                    __builder.OpenElement(18, "div");
                    // The row whose relative path equals _articlePath gets the active style.
                    __builder.AddAttribute(19, "class", "oo-docmgr-article " + (a.RelativePath == _articlePath ? "active" : ""));
                    __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(20, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SelectArticleAsync(a)));
                    __builder.AddContent(21, a.RelativePath);
                    __builder.CloseElement();
                }
                // An expanded source with no articles shows a muted placeholder row.
                if (_articles.Count == 0)
                {
                    __builder.OpenElement(22, "div");
                    __builder.AddAttribute(23, "class", "oo-docmgr-article text-muted");
                    __builder.AddContent(24, PrimitiveElement.LR("(no articles)", "(nessun articolo)"));
                    __builder.CloseElement();
                }
                // The new-article box and button appear only under an editable source;
                // CreateArticleAsync checks CanEdit again on click.
                if (s.CanEdit)
                {
                    __builder.OpenElement(25, "div");
                    __builder.AddAttribute(26, "class", "px-2 py-1 d-flex");
                    __builder.AddAttribute(27, "style", "gap:4px");
                    __builder.OpenElement(28, "input");
                    __builder.AddAttribute(29, "class", "form-control form-control-sm");
                    __builder.AddAttribute(30, "placeholder", PrimitiveElement.LR("new-page.md", "nuova-pagina.md"));
                    __builder.AddAttribute(31, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(_newArticleName));
                    // The binding runs on input rather than on change, so _newArticleName is
                    // current even if the button is clicked without leaving the box.
                    __builder.AddAttribute(32, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter<string>(__value => _newArticleName = __value, _newArticleName), _newArticleName, null));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(33, "\n                        ");
                    __builder.OpenElement(34, "button");
                    __builder.AddAttribute(35, "class", "btn btn-outline-primary btn-sm");
                    __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(36, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CreateArticleAsync));
                    __builder.AddAttribute(37, "title", PrimitiveElement.LR("Create article", "Crea articolo"));
                    __builder.AddMarkupContent(38, "<i class=\"fas fa-plus\"></i>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(39, "\n\n    ");
        // Main column, with the toolbar on top and the body below.
        __builder.OpenElement(40, "div");
        __builder.AddAttribute(41, "class", "oo-docmgr-col oo-docmgr-main");
        __builder.OpenElement(42, "div");
        __builder.AddAttribute(43, "class", "oo-docmgr-toolbar");
        __builder.OpenElement(44, "span");
        __builder.AddAttribute(45, "class", "oo-docmgr-title");
        // The title shows the article's relative path, or a prompt when no article is selected.
        __builder.AddContent(46, _articlePath ?? PrimitiveElement.LR("Select an article", "Seleziona un articolo").ToString());
        __builder.CloseElement();
        // The status appears only after a successful save and disappears on the next article load.
        if (!string.IsNullOrEmpty(_statusMessage))
        {
            __builder.OpenElement(47, "span");
            __builder.AddAttribute(48, "class", "oo-docmgr-status");
            __builder.AddContent(49, _statusMessage);
            __builder.CloseElement();
        }
        if (_articlePath != null)
        {
            // Edit, save, link and delete buttons appear only for an editable open source with an
            // article of its own selected.
            if ((_openSource?.CanEdit ?? false) && _openSource == _articleSource)
            {
                // The toggle shows a pen icon labelled Edit in view mode, and an eye icon labelled
                // Preview in edit mode.
                __builder.OpenElement(50, "button");
                __builder.AddAttribute(51, "class", "btn btn-outline-secondary btn-sm");
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(52, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleEditAsync));
                __builder.OpenElement(53, "i");
                __builder.AddAttribute(54, "class", "fas fa-" + (_editMode ? "eye" : "pen"));
                __builder.CloseElement();
                __builder.AddContent(55, " ");
                __builder.AddContent(56, (object)(_editMode ? PrimitiveElement.LR("Preview", "Anteprima") : PrimitiveElement.LR("Edit", "Modifica")));
                __builder.CloseElement();
                // Save and the two link pickers exist only in edit mode, because they act on the
                // editor.
                if (_editMode)
                {
                    __builder.OpenElement(57, "button");
                    __builder.AddAttribute(58, "class", "btn btn-outline-primary btn-sm");
                    __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(59, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SaveAsync));
                    __builder.AddAttribute(60, "title", PrimitiveElement.LR("Save article", "Salva articolo"));
                    __builder.AddMarkupContent(61, "<i class=\"fas fa-save\"></i> ");
                    __builder.AddContent(62, PrimitiveElement.LR("Save", "Salva"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(63, "\n                    ");
                    __builder.OpenElement(64, "button");
                    __builder.AddAttribute(65, "class", "btn btn-outline-secondary btn-sm");
                    __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(66, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => TogglePicker(PickerKind.Api)));
                    __builder.AddAttribute(67, "title", PrimitiveElement.LR("Insert API link", "Inserisci link API"));
                    __builder.AddMarkupContent(68, "<i class=\"fas fa-code\"></i> api:");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(69, "\n                    ");
                    __builder.OpenElement(70, "button");
                    __builder.AddAttribute(71, "class", "btn btn-outline-secondary btn-sm");
                    __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(72, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => TogglePicker(PickerKind.Doc)));
                    __builder.AddAttribute(73, "title", PrimitiveElement.LR("Insert article link", "Inserisci link articolo"));
                    __builder.AddMarkupContent(74, "<i class=\"fas fa-book\"></i> doc:");
                    __builder.CloseElement();
                }
                // Delete is also available in view mode. Its label gains a confirmation question
                // while _confirmDelete is armed.
                __builder.OpenElement(75, "button");
                __builder.AddAttribute(76, "class", "btn btn-outline-danger btn-sm");
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(77, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DeleteArticleAsync));
                __builder.AddAttribute(78, "title", PrimitiveElement.LR("Delete article", "Elimina articolo"));
                __builder.AddMarkupContent(79, "<i class=\"fas fa-trash\"></i>");
                __builder.AddContent(80, (object)(_confirmDelete ? PrimitiveElement.LR(" Confirm?", " Confermi?") : null));
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
        if (_editMode && _articlePath != null)
        {
            // The formatting bar appears only in edit mode, for the article's own editable source.
            if ((_openSource?.CanEdit ?? false) && _openSource == _articleSource)
            {
                // Each formatting button passes a prefix, a suffix and a placeholder to WrapAsync,
                // and all of them are no-ops until the editor is captured.
                __builder.OpenElement(81, "div");
                __builder.AddAttribute(82, "class", "oo-docmgr-mdbar");
                __builder.OpenElement(83, "button");
                __builder.AddAttribute(84, "type", "button");
                __builder.AddAttribute(85, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(86, "title", PrimitiveElement.LR("Bold", "Grassetto"));
                // Bold wraps the selection in double asterisks. With no selection the placeholder
                // is used, giving "**testo**".
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(87, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("**", "**", "testo")));
                __builder.AddMarkupContent(88, "<b>B</b>");
                __builder.CloseElement();
                __builder.AddMarkupContent(89, "\n                ");
                __builder.OpenElement(90, "button");
                __builder.AddAttribute(91, "type", "button");
                __builder.AddAttribute(92, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(93, "title", PrimitiveElement.LR("Italic", "Corsivo"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(94, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("*", "*", "testo")));
                __builder.AddMarkupContent(95, "<i>I</i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(96, "\n                ");
                __builder.OpenElement(97, "button");
                __builder.AddAttribute(98, "type", "button");
                __builder.AddAttribute(99, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(100, "title", PrimitiveElement.LR("Inline code", "Codice inline"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(101, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("`", "`", "codice")));
                __builder.AddMarkupContent(102, "<i class=\"fas fa-code\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(103, "\n                <span class=\"oo-docmgr-mdsep\"></span>\n                ");
                __builder.OpenElement(104, "button");
                __builder.AddAttribute(105, "type", "button");
                __builder.AddAttribute(106, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(107, "title", PrimitiveElement.LR("Heading 2", "Titolo 2"));
                // Heading prefixes start with a newline so the heading begins its own line, and
                // the newline suffix ends it. For example, with the placeholder this gives "\n##
                // Titolo\n".
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(108, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n## ", "\n", "Titolo")));
                __builder.AddContent(109, "H2");
                __builder.CloseElement();
                __builder.AddMarkupContent(110, "\n                ");
                __builder.OpenElement(111, "button");
                __builder.AddAttribute(112, "type", "button");
                __builder.AddAttribute(113, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(114, "title", PrimitiveElement.LR("Heading 3", "Titolo 3"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(115, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n### ", "\n", "Titolo")));
                __builder.AddContent(116, "H3");
                __builder.CloseElement();
                __builder.AddMarkupContent(117, "\n                <span class=\"oo-docmgr-mdsep\"></span>\n                ");
                __builder.OpenElement(118, "button");
                __builder.AddAttribute(119, "type", "button");
                __builder.AddAttribute(120, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(121, "title", PrimitiveElement.LR("Bullet list", "Elenco puntato"));
                // List, checklist and quote prefixes start a new line and have no suffix, so only
                // the first line of a selection gets the marker.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(122, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n- ", "", "voce")));
                __builder.AddMarkupContent(123, "<i class=\"fas fa-list-ul\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(124, "\n                ");
                __builder.OpenElement(125, "button");
                __builder.AddAttribute(126, "type", "button");
                __builder.AddAttribute(127, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(128, "title", PrimitiveElement.LR("Numbered list", "Elenco numerato"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(129, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n1. ", "", "voce")));
                __builder.AddMarkupContent(130, "<i class=\"fas fa-list-ol\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(131, "\n                ");
                __builder.OpenElement(132, "button");
                __builder.AddAttribute(133, "type", "button");
                __builder.AddAttribute(134, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(135, "title", PrimitiveElement.LR("Checklist", "Checklist"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(136, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n- [ ] ", "", "attività")));
                __builder.AddMarkupContent(137, "<i class=\"fas fa-check-square\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(138, "\n                <span class=\"oo-docmgr-mdsep\"></span>\n                ");
                __builder.OpenElement(139, "button");
                __builder.AddAttribute(140, "type", "button");
                __builder.AddAttribute(141, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(142, "title", PrimitiveElement.LR("Code block", "Blocco codice"));
                // The code block is fenced with csharp as its language, with the fences on
                // separate lines.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(143, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n```csharp\n", "\n```\n", "codice")));
                __builder.AddMarkupContent(144, "<i class=\"fas fa-file-code\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(145, "\n                ");
                __builder.OpenElement(146, "button");
                __builder.AddAttribute(147, "type", "button");
                __builder.AddAttribute(148, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(149, "title", PrimitiveElement.LR("Quote", "Citazione"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(150, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n> ", "", "testo")));
                __builder.AddMarkupContent(151, "<i class=\"fas fa-quote-right\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(152, "\n                ");
                __builder.OpenElement(153, "button");
                __builder.AddAttribute(154, "type", "button");
                __builder.AddAttribute(155, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(156, "title", PrimitiveElement.LR("Table", "Tabella"));
                // The table button inserts a fixed template with InsertTableAsync instead of
                // wrapping the selection.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(157, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, InsertTableAsync));
                __builder.AddMarkupContent(158, "<i class=\"fas fa-table\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(159, "\n                ");
                __builder.OpenElement(160, "button");
                __builder.AddAttribute(161, "type", "button");
                __builder.AddAttribute(162, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(163, "title", PrimitiveElement.LR("Horizontal rule", "Riga orizzontale"));
                // The horizontal rule has an empty placeholder and is surrounded by blank lines so
                // it is not read as a heading underline.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(164, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("\n\n---\n\n", "", "")));
                __builder.AddMarkupContent(165, "<i class=\"fas fa-minus\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(166, "\n                <span class=\"oo-docmgr-mdsep\"></span>\n                ");
                __builder.OpenElement(167, "button");
                __builder.AddAttribute(168, "type", "button");
                __builder.AddAttribute(169, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(170, "title", PrimitiveElement.LR("Link", "Collegamento"));
                // Link and image keep the selection as the text and add a target that the user
                // must replace.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(171, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("[", "](https://)", "testo")));
                __builder.AddMarkupContent(172, "<i class=\"fas fa-link\"></i>");
                __builder.CloseElement();
                __builder.AddMarkupContent(173, "\n                ");
                __builder.OpenElement(174, "button");
                __builder.AddAttribute(175, "type", "button");
                __builder.AddAttribute(176, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(177, "title", PrimitiveElement.LR("Image", "Immagine"));
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(178, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => WrapAsync("![", "](url)", "descrizione")));
                __builder.AddMarkupContent(179, "<i class=\"fas fa-image\"></i>");
                __builder.CloseElement();
                // The spacer pushes the syntax help button to the right end of the bar.
                __builder.AddMarkupContent(180, "\n                <span style=\"margin-left:auto\"></span>\n                ");
                __builder.OpenElement(181, "button");
                __builder.AddAttribute(182, "type", "button");
                __builder.AddAttribute(183, "class", "oo-docmgr-mdbtn");
                __builder.AddAttribute(184, "title", PrimitiveElement.LR("Markdown syntax help", "Guida sintassi markdown"));
                // This button and the close button in the side panel both call
                // ToggleSyntaxHelpAsync.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(185, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleSyntaxHelpAsync));
                __builder.AddMarkupContent(186, "<i class=\"fas fa-question-circle\"></i> MD");
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        // The body shows the open picker, if any, above either the hint, the editor or the viewer.
        __builder.OpenElement(187, "div");
        __builder.AddAttribute(188, "class", "oo-docmgr-body");
        // Pickers need edit mode as well as _picker, because inserting a link needs the editor.
        if (_editMode && _picker == PickerKind.Api)
        {
            __builder.OpenElement(189, "div");
            __builder.AddAttribute(190, "class", "oo-docmgr-picker");
            __builder.OpenElement(191, "input");
            __builder.AddAttribute(192, "class", "form-control form-control-sm");
            __builder.AddAttribute(193, "placeholder", PrimitiveElement.LR("Search type…", "Cerca tipo…"));
            __builder.AddAttribute(194, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(_apiSearch));
            // Each keystroke goes through SetApiSearch, which also triggers the re-render that
            // reruns the search.
            __builder.AddAttribute(195, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter<string>(SetApiSearch, _apiSearch), _apiSearch, null));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.AddMarkupContent(196, "\n                    ");
            __builder.OpenElement(197, "div");
            __builder.AddAttribute(198, "class", "oo-docmgr-picker-list");
            // ApiSearchResults runs its query here on every render of the open picker, with at
            // most 30 rows.
            foreach (var t in ApiSearchResults)
            {
                __builder.OpenElement(199, "div");
                __builder.AddAttribute(200, "class", "oo-docmgr-picker-item");
                __builder.AddAttribute(201, "title", t.FullName);
                // Each row captures its type; clicking it inserts the link and closes the picker.
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(202, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => InsertApiLinkAsync(t)));
                __builder.AddContent(203, t.Name);
                __builder.AddContent(204, " ");
                __builder.OpenElement(205, "span");
                __builder.AddAttribute(206, "class", "text-muted");
                __builder.AddContent(207, "(");
                __builder.AddContent(208, t.Namespace);
                __builder.AddContent(209, ")");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (_editMode && _picker == PickerKind.Doc)
        {
            // The article picker covers every source, not only the expanded one, and calls
            // GetArticles for each source on every render while it is open.
            __builder.OpenElement(210, "div");
            __builder.AddAttribute(211, "class", "oo-docmgr-picker");
            __builder.OpenElement(212, "div");
            __builder.AddAttribute(213, "class", "oo-docmgr-picker-list");
            foreach (var s in _sources)
            {
                foreach (var a in DocumentationArticles.GetArticles(s))
                {
                    __builder.OpenElement(214, "div");
                    __builder.AddAttribute(215, "class", "oo-docmgr-picker-item");
                    // Each row captures its source and article, which become the doc: link target.
                    __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(216, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => InsertDocLinkAsync(s, a)));
                    __builder.AddContent(217, s.Name);
                    __builder.AddContent(218, " / ");
                    __builder.AddContent(219, a.RelativePath);
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // Body precedence: the hint when no article is selected, otherwise the editor in edit
        // mode, otherwise the rendered view.
        if (_articlePath == null)
        {
            __builder.OpenElement(220, "p");
            __builder.AddAttribute(221, "class", "small text-muted");
            __builder.AddContent(222, PrimitiveElement.LR("Select a source on the left, then an article to view or edit it.",
                "Seleziona una fonte a sinistra, poi un articolo per vederlo o modificarlo."));
            __builder.CloseElement();
        }
        else if (_editMode)
        {
            __builder.OpenComponent<OOCodeEditor>(223);
            // The editor is seeded from _content. Typed text flows back only through
            // AcquireCodeChanges in ToggleEditAsync and SaveAsync.
            __builder.AddComponentParameter(224, "Code", _content);
            __builder.AddComponentParameter(225, "Language", CodeLanguage.MARKDOWN);
            __builder.AddComponentParameter(226, "ShowDefaultButtons", false);
            __builder.AddComponentParameter(227, "EnableSymbolHelp", false);
            // The captured reference is what WrapAsync, InsertTextAsync and AcquireCodeChanges
            // use.
            __builder.AddComponentReferenceCapture(228, (__value) =>
            {
                _editor = (OOCodeEditor)__value;
            });
            __builder.CloseComponent();
        }
        else
        {
            // The rendered view hands clicked links to HandleLinkAsync, which is how doc: and api:
            // links navigate.
            __builder.OpenComponent<OOMarkDownView>(229);
            __builder.AddComponentParameter(230, "Markdown", _content);
            __builder.AddComponentParameter(231, "OnLinkNavigate", EventCallback.Factory.Create<string>(this, HandleLinkAsync));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        // Right panel precedence: the syntax guide wins over the API help, and with neither the
        // layout keeps only two columns.
        if (_syntaxHelpVisible)
        {
            __builder.OpenElement(232, "div");
            __builder.AddAttribute(233, "class", "oo-docmgr-col oo-docmgr-side");
            __builder.OpenElement(234, "div");
            __builder.AddAttribute(235, "class", "d-flex align-items-center mb-1");
            __builder.OpenElement(236, "span");
            __builder.AddAttribute(237, "class", "fw-bold small me-auto");
            __builder.AddMarkupContent(238, "<i class=\"fab fa-markdown\"></i> ");
            __builder.AddContent(239, PrimitiveElement.LR("Markdown syntax", "Sintassi markdown"));
            __builder.CloseElement();
            __builder.AddMarkupContent(240, "\n                ");
            __builder.OpenElement(241, "button");
            __builder.AddAttribute(242, "type", "button");
            __builder.AddAttribute(243, "class", "oo-docmgr-mdbtn");
            __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(244, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ToggleSyntaxHelpAsync));
            __builder.AddAttribute(245, "title", PrimitiveElement.LR("Close", "Chiudi"));
            __builder.AddMarkupContent(246, "<i class=\"fas fa-times\"></i>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(247, "\n            ");
            __builder.OpenComponent<OOMarkDownView>(248);
            // Shows the cached guide. It has no link handler, so links inside the guide do not
            // navigate.
            __builder.AddComponentParameter(249, "Markdown", _syntaxHelp);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        else if (_apiHelp != null)
        {
            // API help for the resolved target, shown with details. _apiContext is null for
            // documentation-id links.
            __builder.OpenElement(250, "div");
            __builder.AddAttribute(251, "class", "oo-docmgr-col oo-docmgr-side");
            __builder.OpenComponent<OOMemberHelp>(252);
            __builder.AddComponentParameter(253, "Help", _apiHelp);
            __builder.AddComponentParameter(254, "Context", _apiContext);
            __builder.AddComponentParameter(255, "ShowDetails", true);
            // Closing clears both help fields through CloseApiHelp.
            __builder.AddComponentParameter(256, "OnClose", EventCallback.Factory.Create(this, CloseApiHelp));
            // Links inside the help go back through HandleLinkAsync, so an api: link there
            // replaces this panel's content and a doc: link opens an article.
            __builder.AddComponentParameter(257, "OnLinkNavigate", EventCallback.Factory.Create<string>(this, HandleLinkAsync));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        // Closes the root flex container opened at the start of the render.
        __builder.CloseElement();
    }
}
