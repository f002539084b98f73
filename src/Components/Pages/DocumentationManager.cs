namespace DRATERIA.Documentation.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using DRATERIA.Presentation;
    using DRATERIA.Presentation.Component.Base;
    using DRATERIA.Presentation.Component.Base.Components.Container;
    using DRATERIA.Presentation.Component.Base.Components.Link;
    using DRATERIA.Presentation.Component.Base.Components.Text;
    using DRATERIA.Presentation.Enums;
    using DRATERIA.Presentation.Toolbar;
    using Microsoft.AspNetCore.Http;

    public class DocumentationManager : PageBase
    {
        const bool IsDebugBuild = false;



        /// <summary>
        /// Renders only a warning inside a medium-padded container; nothing here reads
        /// IsDebugBuild, so the output is the same in every build.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<OOContainer>(0);
            __builder.AddComponentParameter(1, "Padding", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DRATERIA.Presentation.Enums.SpacingSize>(DRATERIA.Presentation.Enums.SpacingSize.M));
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // Sequence numbers need only stay fixed per call site and rise in source order;
                // the gap after 2 does not affect diffing.
                __builder2.OpenElement(11, "div");
                __builder2.AddAttribute(12, "class", "alert alert-warning");
                __builder2.AddContent(13, DRATERIA.Presentation.Component.Base.PrimitiveElement.LR("The documentation management is available only in DEBUG builds.", "La gestione della documentazione è disponibile solo nelle build DEBUG."));
                __builder2.CloseElement();

            }
            ));
            __builder.CloseComponent();
        }
    }
}
