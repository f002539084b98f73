/*
 * Renders the documentation page: a heading, then a list of two links to the ReDoc and Swagger API
 * pages, then a second heading followed by the OOApiDocBrowser component. Both links open in one
 * shared named browser window. Every visible text is passed to PrimitiveElement.LR as an English
 * string and an Italian string.
 */
namespace DRATERIA.Documentation.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using DRATERIA.Presentation;
    using DRATERIA.Presentation.Component.Base;
    using DRATERIA.Presentation.Component.Base.Components.Container;
    using DRATERIA.Presentation.Enums;
    using Microsoft.AspNetCore.Http;
    using DRATERIA.Documentation.Components.ApiDoc;
    using Microsoft.AspNetCore.Components.Routing;

    /// <summary>
    /// Derives from PageBase and adds no members of its own, so its output comes only from the
    /// render tree built below.
    /// </summary>
    public class Documentation : PageBase
    {




        /// <summary>
        /// Builds the markup directly with RenderTreeBuilder. Each integer argument is a sequence
        /// number that Blazor uses to match nodes between renders, so the numbers must stay
        /// constant and rise in source order, including inside the child fragments.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "h3");
            __builder.AddContent(1, PrimitiveElement.LR("Documentation of EasyDataCore", "Documentazione di EasyDataCore"));
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenElement(3, "ul");
            __builder.OpenElement(4, "li");
            __builder.OpenComponent<NavLink>(5);
            __builder.AddComponentParameter(6, "class", "nav-link");
            __builder.AddComponentParameter(7, "href", "/api-docs/index.html");
            // Both links pass the same target name, so the second link reuses the browser window
            // opened by the first instead of opening a new one.
            __builder.AddComponentParameter(8, "target", "easydatacore-api-docs");
            __builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(10, PrimitiveElement.LR("Api Documentation (ReDoc)", "Documentazione Api (ReDoc)"));
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n    ");
            __builder.OpenElement(12, "li");
            __builder.OpenComponent<NavLink>(13);
            __builder.AddComponentParameter(14, "class", "nav-link");
            __builder.AddComponentParameter(15, "href", "/api-docs-ui/index.html");
            __builder.AddComponentParameter(16, "target", "easydatacore-api-docs");
            __builder.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(18, PrimitiveElement.LR("Api Documentation UI (Swagger)", "Documentazione Api UI (Swagger)"));
                
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            // Ends the list; the two preceding calls have already closed the second NavLink and
            // its list item.
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n\r\n");
            __builder.OpenElement(20, "h4");
            __builder.AddContent(21, PrimitiveElement.LR("API Reference (installed assemblies)", "Riferimento API (assembly installate)"));
            __builder.CloseElement();
            __builder.AddMarkupContent(22, "\r\n");
            __builder.OpenComponent<OOApiDocBrowser>(23);
            __builder.CloseComponent();
        }
    }
}
