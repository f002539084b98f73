// Stand-in for the host platform: its code editor, markdown viewer and member help components.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DRATERIA.Core.Enums;
using DRATERIA.Core.Internal;
using DRATERIA.Presentation.Component.Base;

namespace DRATERIA.Presentation.Component.Tools.Components.CodeEditor
{
    /// <summary>
    /// A textarea holding <see cref="Code"/>. It has no default buttons and no symbol help, whatever
    /// <see cref="ShowDefaultButtons"/> and <see cref="EnableSymbolHelp"/> ask.
    /// </summary>
    public class OOCodeEditor : ComponentBase
    {
        internal const string ScriptPath = "./_content/DRATERIA.Platform.Stubs/stubs.js";

        private string _code;
        private string _text = "";
        private ElementReference _area;

        [Inject] private IJSRuntime JS { get; set; }

        [Parameter] public string Code { get; set; }
        [Parameter] public CodeLanguage Language { get; set; }
        [Parameter] public bool ShowDefaultButtons { get; set; }
        [Parameter] public bool EnableSymbolHelp { get; set; }

        protected override void OnParametersSet()
        {
            if (Code != _code)
                _text = _code = Code ?? "";
        }

        /// <summary>The text as the user edited it.</summary>
        public Task<string> AcquireCodeChanges() => Task.FromResult(_text);

        public Task WrapSelectionAsync(string prefix, string suffix, string placeholder) =>
            ReplaceSelectionAsync(selected => prefix + (selected.Length > 0 ? selected : placeholder) + suffix);

        public Task InsertTextAsync(string text) => ReplaceSelectionAsync(_ => text);

        // Replaces the selected text, or inserts at the end of the text when the browser tells no selection.
        private async Task ReplaceSelectionAsync(Func<string, string> replace)
        {
            var module = await JS.InvokeAsync<IJSObjectReference>("import", ScriptPath);
            var range = module == null ? null : await module.InvokeAsync<int[]>("selection", _area);
            var start = Math.Min(range?[0] ?? _text.Length, _text.Length);
            var end = Math.Clamp(range?[1] ?? _text.Length, start, _text.Length);
            _text = _text[..start] + replace(_text[start..end]) + _text[end..];
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "textarea");
            builder.AddAttribute(1, "class", "form-control language-" + Language.ToString().ToLowerInvariant());
            builder.AddAttribute(2, "style", "width:100%;min-height:55vh;font-family:monospace");
            builder.AddAttribute(3, "value", _text);
            builder.AddAttribute(4, "oninput", EventCallback.Factory.CreateBinder(this, value => _text = value, _text));
            builder.SetUpdatesAttributeName("value");
            builder.AddElementReferenceCapture(5, element => _area = element);
            builder.CloseElement();
        }
    }
}

namespace DRATERIA.Presentation.Component.Tools.Components.MarkDownViewer
{
    using Markdig;
    using DRATERIA.Presentation.Component.Tools.Components.CodeEditor;

    /// <summary>Renders <see cref="Markdown"/> as HTML; a click on a link goes to <see cref="OnLinkNavigate"/> instead.</summary>
    public class OOMarkDownView : ComponentBase, IDisposable
    {
        private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();

        private ElementReference _view;
        private DotNetObjectReference<OOMarkDownView> _self;

        [Inject] private IJSRuntime JS { get; set; }

        [Parameter] public string Markdown { get; set; }
        [Parameter] public EventCallback<string> OnLinkNavigate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "oo-markdown");
            builder.AddElementReferenceCapture(2, element => _view = element);
            builder.AddMarkupContent(3, Markdig.Markdown.ToHtml(Markdown ?? "", Pipeline));
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender || !OnLinkNavigate.HasDelegate)
                return;
            _self = DotNetObjectReference.Create(this);
            var module = await JS.InvokeAsync<IJSObjectReference>("import", OOCodeEditor.ScriptPath);
            if (module != null)
                await module.InvokeVoidAsync("interceptLinks", _view, _self);
        }

        /// <summary>Called by the browser when a link in the view is clicked.</summary>
        [JSInvokable]
        public Task NavigateAsync(string href) => OnLinkNavigate.InvokeAsync(href);

        public void Dispose() => _self?.Dispose();
    }
}

namespace DRATERIA.Presentation.Component.Base.Components.Documentation
{
    /// <summary>Shows a member's summary; with details also its type's name, its id and the members it refers to.</summary>
    public class OOMemberHelp : ComponentBase
    {
        [Parameter] public XmlDocumentationReader.MemberHelp Help { get; set; }
        [Parameter] public Type Context { get; set; }
        [Parameter] public bool ShowDetails { get; set; }
        [Parameter] public EventCallback OnClose { get; set; }
        [Parameter] public EventCallback<string> OnLinkNavigate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Help == null)
                return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "oo-member-help");
            if (OnClose.HasDelegate)
            {
                builder.OpenElement(2, "button");
                builder.AddAttribute(3, "type", "button");
                builder.AddAttribute(4, "style", "float:right");
                builder.AddAttribute(5, "title", PrimitiveElement.LR("Close", "Chiudi"));
                builder.AddAttribute(6, "onclick", OnClose);
                builder.AddContent(7, "×");
                builder.CloseElement();
            }
            if (ShowDetails && Context != null)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "fw-bold");
                builder.AddContent(10, Context.FullName);
                builder.CloseElement();
            }
            builder.OpenElement(11, "p");
            builder.AddContent(12, Help.Summary);
            builder.CloseElement();
            if (ShowDetails)
            {
                builder.OpenElement(13, "code");
                builder.AddContent(14, Help.Id);
                builder.CloseElement();
                foreach (var reference in Help.References)
                {
                    builder.OpenElement(15, "button");
                    builder.AddAttribute(16, "type", "button");
                    builder.AddAttribute(17, "class", "btn btn-link btn-sm");
                    builder.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, () => OnLinkNavigate.InvokeAsync("api:" + reference)));
                    builder.AddContent(19, reference);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
    }
}
