// Stand-in for the host platform: the base of its components and pages, its texts and its menus.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DRATERIA.Core.Enums;
using DRATERIA.Core.Interfaces;
using DRATERIA.Core.Internal.Diagnostic;
using DRATERIA.Presentation.Component.Base;
using DRATERIA.Presentation.Enums;

namespace DRATERIA.Presentation.Component.Base
{
    public abstract class ControlBase : ComponentBase
    {
        private bool _refreshRequested;

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        /// <summary>False: after the first render, the control renders again only when it asks with <see cref="NeedRefreshAsync"/>.</summary>
        public virtual bool RenderAlways => false;

        protected override bool ShouldRender()
        {
            var render = RenderAlways || _refreshRequested;
            _refreshRequested = false;
            return render;
        }

        public Task NeedRefreshAsync()
        {
            _refreshRequested = true;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>Traces the error and shows its message to the user.</summary>
        public async Task ManageErrorAsync(Exception error)
        {
            DiagnosticItem.Trace(new DiagnosticItem { Type = GetType(), Text = error.ToString() }, true, true, null, true, false);
            await JSRuntime.InvokeVoidAsync("alert", error.Message);
        }
    }

    /// <summary>A text in the language of the current UI culture.</summary>
    public sealed class PrimitiveElement
    {
        private readonly string _text;

        private PrimitiveElement(string text) => _text = text;

        public static PrimitiveElement LR(string english, string italian) =>
            new(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "it" ? italian : english);

        /// <summary>The URL at which the host renders the page <typeparamref name="T"/>.</summary>
        public static string GetRenderPageUrl<T>() where T : IComponent => "/page/" + typeof(T).FullName;

        public override string ToString() => _text;
    }
}

namespace DRATERIA.Presentation
{
    public abstract class PageBase : ControlBase { }
}

namespace DRATERIA.Presentation.Enums
{
    /// <summary>Spacing steps, valued as the steps of the CSS spacing classes.</summary>
    public enum SpacingSize { M = 3 }
}

namespace DRATERIA.Presentation.Component.Base.Components.Container
{
    /// <summary>A div with the padding of <see cref="Padding"/>.</summary>
    public class OOContainer : ComponentBase
    {
        [Parameter] public SpacingSize Padding { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", FormattableString.Invariant($"padding:{(int)Padding * 0.25}rem"));
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}

namespace DRATERIA.Presentation.Types
{
    public sealed class Icon
    {
        public string CssClass { get; init; }

        public static Icon FromResource(IconType type, string cssClass, string color, string size, OriginType origin, string title) =>
            new() { CssClass = cssClass ?? "fas fa-" + type.ToString().ToLowerInvariant() };
    }

    public class NavItemBase : INavItem
    {
        public string Url { get; init; }
        public string Title { get; init; }
        public Icon Icon { get; init; }

        public static INavItem Create(string url, PrimitiveElement title, Icon icon = null) =>
            new NavItemBase { Url = url, Title = title?.ToString(), Icon = icon };
    }

    /// <summary>A module's menu: its items, the node they stand under and their position there.</summary>
    public abstract class MenuBase
    {
        public abstract IEnumerable<INavItem> MenuItems { get; }
        public abstract NavNodeType NodeParent { get; }
        public abstract SequencePriority Position { get; }

        protected static PrimitiveElement LR(string text) => PrimitiveElement.LR(text, text);
    }
}
