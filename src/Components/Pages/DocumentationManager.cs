namespace DRATERIA.Documentation.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using DRATERIA.Presentation;
    using DRATERIA.Presentation.Component.Base;
    using DRATERIA.Presentation.Component.Base.Components.Container;
    using DRATERIA.Presentation.Enums;
    using Microsoft.AspNetCore.Http;
    using DRATERIA.Documentation.Components.Articles;

    public class DocumentationManager : PageBase
    {
#if DEBUG
        const bool IsDebugBuild = true;
#else
        const bool IsDebugBuild = false;
#endif



        /// <summary>
        /// Renders, inside a medium-padded container, the documentation manager in DEBUG builds and a
        /// warning in the others.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<OOContainer>(0);
            __builder.AddComponentParameter(1, "Padding", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DRATERIA.Presentation.Enums.SpacingSize>(DRATERIA.Presentation.Enums.SpacingSize.M));
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                if (IsDebugBuild)
                {
                    __builder2.OpenComponent<OODocumentationManager>(3);
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenElement(11, "div");
                    __builder2.AddAttribute(12, "class", "alert alert-warning");
                    __builder2.AddContent(13, DRATERIA.Presentation.Component.Base.PrimitiveElement.LR("The documentation management is available only in DEBUG builds.", "La gestione della documentazione è disponibile solo nelle build DEBUG."));
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }
    }
}
