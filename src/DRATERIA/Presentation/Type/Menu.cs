/*
 * Adds one navigation entry, under the Integrations node at position GoIn3, that links to the
 * Documentation page with a globe icon and the label returned by LR("Web Api").
 */
using DRATERIA.Core;
using DRATERIA.Core.Enums;
using DRATERIA.Core.Interfaces;
using System.Collections.Generic;
using DRATERIA.Presentation.Component.Base;
using DRATERIA.Presentation.Types;

namespace DRATERIA.Presentation.Type;

public class Menu : MenuBase
{
    /// <summary>
    /// The property builds a new single-item list on every read, so callers never share a list.
    /// </summary>
    public override IEnumerable<INavItem> MenuItems =>
        new List<INavItem>
        {
            NavItemBase.Create(PrimitiveElement.GetRenderPageUrl<DRATERIA.Documentation.Components.Pages.Documentation>(),
                LR("Web Api"),
                icon: Icon.FromResource(IconType.Globe, null, null, null, OriginType.Module, null))
        };

    public override NavNodeType NodeParent => NavNodeType.Integrations;

    public override SequencePriority Position => SequencePriority.GoIn3;
}
