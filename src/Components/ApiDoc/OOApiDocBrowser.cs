/*
 * Lets the user drill down through three columns: the documented assemblies from
 * DocumentationCatalog, then the types of the clicked assembly filtered by a search box, then the
 * help from XmlDocumentationReader and the members, grouped by kind, of the clicked type. All
 * selection state lives in the private fields. Click handlers and the two-way bindings only set
 * those fields, and each render asks the catalog again for types and members, so the columns
 * follow the fields with no caching. Only the assembly list is read once, at initialization.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using DRATERIA.Core.Internal;
using DRATERIA.Presentation.Component.Base;
using DRATERIA.Presentation.Component.Base.Components.Documentation;
using DRATERIA.Documentation.ApiDoc;

namespace DRATERIA.Documentation.Components.ApiDoc;

/// <summary>
/// API browser for the installed assemblies (<see cref="DocumentationCatalog"/>): the documented
/// assemblies, the types of the chosen one filtered by a search, and the help and members of the
/// chosen type.
/// </summary>
public class OOApiDocBrowser : ControlBase
{
    /// <summary>
    /// Filled once in OnInitialized and never read again, so the first column does not change for
    /// the life of this control.
    /// </summary>
    private IReadOnlyList<ApiAssemblyInfo> _assemblies = Array.Empty<ApiAssemblyInfo>();
    /// <summary>
    /// Null until an assembly row is clicked; while it is null the types column is not rendered.
    /// </summary>
    private ApiAssemblyInfo _assembly;
    /// <summary>
    /// Kept when another assembly is chosen, since SelectAssembly leaves it alone, so the same
    /// filter applies to the next assembly.
    /// </summary>
    private string _search = "";
    /// <summary>
    /// Drives the third column; it is cleared whenever another assembly is chosen.
    /// </summary>
    private Type _type;
    /// <summary>
    /// Passed to GetMembers on each render, so ticking the box rebuilds the member lists at once.
    /// </summary>
    private bool _includeInherited;

    /// <summary>
    /// True lets every click and keystroke re-render the control, instead of waiting for
    /// NeedRefreshAsync as the base's default would.
    /// </summary>
    public override bool RenderAlways => true;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        _assemblies = DocumentationCatalog.GetDocumentedAssemblies();
    }

    /// <summary>
    /// Clearing the type keeps the third column from showing a type of the assembly chosen before.
    /// </summary>
    private void SelectAssembly(ApiAssemblyInfo assembly)
    {
        _assembly = assembly;
        _type = null;
    }

    /// <summary>
    /// Static and fed only by its arguments. The fragment it returns has its own sequence numbers,
    /// so the same 0 to 4 can be reused for each of the four groups below.
    /// </summary>
    private static Microsoft.AspNetCore.Components.RenderFragment RenderMembers(PrimitiveElement title, IEnumerable<string> members) => (__builder) =>
    {
        // An empty group renders nothing at all, not even its heading, so a type without events
        // shows no Events title.
        if (!members.Any())
            return;
        __builder.OpenElement(0, "h6");
        __builder.AddContent(1, title);
        __builder.CloseElement();
        __builder.OpenElement(2, "ul");
        foreach (var member in members)
        {
            __builder.OpenElement(3, "li");
            __builder.AddContent(4, member);
            __builder.CloseElement();
        }
        __builder.CloseElement();
    };

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<style>\n    .oo-apidoc { display: flex; gap: 8px; font-size: .8rem; }\n    .oo-apidoc-col { border: 1px solid #dee2e6; max-height: 75vh; overflow: auto; padding: 4px; }\n    .oo-apidoc-item { padding: 2px 6px; cursor: pointer; }\n    .oo-apidoc-item:hover { background: #eaecf4; }\n    .oo-apidoc-item.active { background: #4e73df; color: #fff; }\n</style>\n\n");
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "oo-apidoc");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "oo-apidoc-col oo-apidoc-assemblies");
        // The lambda captures the per-iteration variable, so each row's click selects its own
        // assembly.
        foreach (var a in _assemblies)
        {
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "oo-apidoc-item " + (a == _assembly ? "active" : ""));
            __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(7, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SelectAssembly(a)));
            __builder.AddContent(8, a.Name);
            __builder.AddContent(9, " ");
            __builder.OpenElement(10, "span");
            __builder.AddAttribute(11, "class", "text-muted");
            __builder.AddContent(12, a.Version);
            __builder.AddContent(13, " · ");
            __builder.AddContent(14, a.TypeCount);
            __builder.AddContent(15, " ");
            __builder.AddContent(16, PrimitiveElement.LR("types", "tipi"));
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        if (_assembly != null)
        {
            // Queried on every render with the current search text, so each keystroke filters the
            // list again.
            var types = DocumentationCatalog.GetTypes(_assembly.Assembly, _search);
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "oo-apidoc-col oo-apidoc-types");
            __builder.OpenElement(19, "input");
            __builder.AddAttribute(20, "class", "form-control form-control-sm oo-apidoc-search");
            __builder.AddAttribute(21, "placeholder", PrimitiveElement.LR("Search by name or namespace…", "Cerca per nome o namespace…"));
            __builder.AddAttribute(22, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(_search));
            // Binds on oninput rather than onchange, so the filter follows each keystroke instead
            // of waiting for the box to lose focus.
            __builder.AddAttribute(23, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter<string>(__value => _search = __value, _search), _search, null));
            // Tells the renderer that the event updates value, so the diff does not overwrite what
            // the user is typing.
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            // Shown when the search leaves no type, and also for an assembly that has no types.
            if (types.Count == 0)
            {
                __builder.OpenElement(24, "div");
                __builder.AddAttribute(25, "class", "text-muted");
                __builder.AddContent(26, PrimitiveElement.LR("No type matches the search.", "Nessun tipo corrisponde alla ricerca."));
                __builder.CloseElement();
            }
            foreach (var t in types)
            {
                __builder.OpenElement(27, "div");
                __builder.AddAttribute(28, "class", "oo-apidoc-item " + (t == _type ? "active" : ""));
                // The row shows the name and the namespace apart; the tooltip gives the full name,
                // which for a nested type also includes its enclosing type.
                __builder.AddAttribute(29, "title", t.FullName);
                __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(30, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _type = t));
                __builder.AddContent(31, t.Name);
                __builder.AddContent(32, " ");
                __builder.OpenElement(33, "span");
                __builder.AddAttribute(34, "class", "text-muted");
                __builder.AddContent(35, t.Namespace);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        if (_type != null)
        {
            var members = DocumentationCatalog.GetMembers(_type, _includeInherited);
            __builder.OpenElement(36, "div");
            __builder.AddAttribute(37, "class", "oo-apidoc-col oo-apidoc-type");
            __builder.AddAttribute(38, "style", "flex: 1 1 auto");
            __builder.OpenElement(39, "h5");
            __builder.AddContent(40, _type.FullName);
            __builder.CloseElement();
            __builder.OpenComponent<OOMemberHelp>(41);
            __builder.AddComponentParameter(42, "Help", XmlDocumentationReader.GetHelp(_type));
            __builder.AddComponentParameter(43, "Context", _type);
            __builder.CloseComponent();
            __builder.OpenElement(44, "label");
            __builder.OpenElement(45, "input");
            __builder.AddAttribute(46, "type", "checkbox");
            __builder.AddAttribute(47, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(_includeInherited));
            __builder.AddAttribute(48, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter<bool>(__value => _includeInherited = __value, _includeInherited), _includeInherited));
            __builder.SetUpdatesAttributeName("checked");
            __builder.CloseElement();
            __builder.AddContent(49, " ");
            __builder.AddContent(50, PrimitiveElement.LR("Include inherited members", "Includi i membri ereditati"));
            __builder.CloseElement();
            // Each property shows as its type's Type.Name plus its own name, so a List<string>
            // property named Items reads "List`1 Items", with no namespace or generic arguments.
            __builder.AddContent(51, RenderMembers(PrimitiveElement.LR("Properties", "Proprietà"), members.Properties.Select(p => p.PropertyType.Name + " " + p.Name)));
            __builder.AddContent(52, RenderMembers(PrimitiveElement.LR("Methods", "Metodi"), members.Methods.Select(DocumentationCatalog.GetMethodSignature)));
            // Events and fields are listed by name alone, with no type.
            __builder.AddContent(53, RenderMembers(PrimitiveElement.LR("Events", "Eventi"), members.Events.Select(e => e.Name)));
            __builder.AddContent(54, RenderMembers(PrimitiveElement.LR("Fields", "Campi"), members.Fields.Select(f => f.Name)));
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
