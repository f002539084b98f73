/*
 * Registers Swagger generation, Swagger UI and ReDoc pages for the application's MVC controllers,
 * splitting the API into one primary document plus one document per controller assembly.
 * ConfigureServices first fills the shared static document list, then registers SwaggerGen options
 * that read that list and route each action to a document through an inclusion predicate; it also
 * swaps in CustomSwaggerGenerator as the provider. ConfigureApplication reads the same list to
 * publish a JSON endpoint, a Swagger UI entry and a ReDoc page for each document.
 * ConfigureServices must therefore run before ConfigureApplication, or the UI gets no endpoints.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using DRATERIA.Core;
using DRATERIA.Core.Enums;
using DRATERIA.Core.Internal.Diagnostic;
using DRATERIA.Core.Interfaces;
using DRATERIA.Core.Modules;
using DRATERIA.CoreBase.Extensions;
using DRATERIA.ExtCore.Infrastructure.Actions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRATERIA.Core.ExtCore.Configure;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DRATERIA.Documentation;

public class ModuleDefinition : ModuleBase, IConfigureServicesAction
{
	private static readonly object _swaggerDocumentsLock = new();
	/// <summary>
	/// Shared by all instances and threads: BuildSwaggerDocuments rewrites it, while the SwaggerGen
	/// setup, the inclusion predicate and ConfigureApplication read it, each under
	/// _swaggerDocumentsLock. The first entry is treated as the primary document.
	/// </summary>
	private static readonly List<SwaggerDocumentInfo> _swaggerDocuments = new();

	private sealed class SwaggerDocumentInfo
	{
		public string Name { get; set; }
		public string Title { get; set; }
	}

	public override ModuleType ModuleType => ModuleType.Documentation;
	public override ModuleVisibility ModuleVisibility => ModuleVisibility.Frontend;

	public override bool EnableMvc() => false;

	/// <summary>
	/// For example, assembly "Foo.Api" gives "module-Foo.Api"; the inclusion predicate rebuilds
	/// this same name to match actions to documents, so both sides depend on this one formula.
	/// </summary>
	private static string GetModuleSwaggerDocumentName(string assemblyName) => $"module-{assemblyName}";

	private static string GetModuleSwaggerDocumentTitle(string assemblyName) => $"{assemblyName} Web API Docs";

	/// <summary>
	/// Collects the distinct names of loaded assemblies that hold a concrete Controller subclass
	/// whose name ends in "Controller", compared case-insensitively, leaving out Authentication
	/// assemblies.
	/// </summary>
	private static IEnumerable<string> GetControllerAssemblyNames()
	{
		var result = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

		foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (assembly is null || assembly.IsDynamic)
				continue;

			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// A partial load keeps the types that did load and drops the null slots left by
				// the ones that failed.
				types = ex.Types?.Where(t => t is not null).ToArray() ?? Array.Empty<Type>();
			}
			catch
			{
				// Any other failure skips the whole assembly instead of aborting the scan.
				continue;
			}

			foreach (var type in types)
			{
				if (type is null || type.IsAbstract)
					continue;

				// Types deriving only from ControllerBase are ignored here, just as the inclusion
				// predicate rejects them.
				if (!typeof(Microsoft.AspNetCore.Mvc.Controller).IsAssignableFrom(type))
					continue;

				if (!type.Name.EndsWith("Controller", StringComparison.CurrentCultureIgnoreCase))
					continue;

				var assemblyName = type.Assembly?.GetName()?.Name;

				if (string.IsNullOrWhiteSpace(assemblyName))
					continue;

				// The same prefix is excluded in the inclusion predicate, so these assemblies get
				// neither a document nor operations.
				if (assemblyName.StartsWith("DRATERIA.Authentication", StringComparison.CurrentCultureIgnoreCase))
					continue;

				result.Add(assemblyName);
			}
		}

		// Sorting keeps the module documents in a stable order across runs.
		return result.OrderBy(n => n).ToArray();
	}

	/// <summary>
	/// Used by the inclusion predicate to decide whether an action belongs to its module document
	/// instead of the primary one.
	/// </summary>
	private static bool ModuleHasSwaggerDocument(string moduleDocumentName)
	{
		lock (_swaggerDocumentsLock)
			return _swaggerDocuments.Any(d => string.Equals(d.Name, moduleDocumentName, StringComparison.CurrentCultureIgnoreCase));
	}

	/// <summary>
	/// Works on a snapshot taken under the lock and appends a Markdown table linking every other
	/// document. For example, with documents [v3, module-A], the v3 description links module-A's
	/// ReDoc at /api-docs-redoc/module-A, and the module-A description links v3's at /api-docs, the
	/// primary ReDoc route. With a single document the base text is returned unchanged.
	/// </summary>
	private static string BuildSwaggerDocumentDescription(string baseDescription, string currentDocumentName)
	{
		List<SwaggerDocumentInfo> documents;
		lock (_swaggerDocumentsLock)
			documents = _swaggerDocuments.ToList();

		var primaryDocumentName = documents.FirstOrDefault()?.Name;

		var others = documents
			.Where(d => !string.Equals(d.Name, currentDocumentName, StringComparison.CurrentCultureIgnoreCase))
			.ToList();

		if (others.Count == 0)
			return baseDescription;

		var rows = others.Select(d =>
		{
			var redocRoute = string.Equals(d.Name, primaryDocumentName, StringComparison.CurrentCultureIgnoreCase)
				? "api-docs"
				: $"api-docs-redoc/{d.Name}";

			// Swagger UI selects a definition by its display name, which is the title passed to
			// SwaggerEndpoint, so the escaped title is used here rather than the document name.
			var uiUrl = $"/api-docs-ui/index.html?urls.primaryName={Uri.EscapeDataString(d.Title)}";
			var redocUrl = $"/{redocRoute}";

			return $"| {d.Title} | [Swagger UI]({uiUrl}) | [ReDoc]({redocUrl}) |";
		});

		return baseDescription +
			   "\n\n**Altre definizioni disponibili:**\n\n" +
			   "| Modulo | Swagger UI | ReDoc |\n" +
			   "| --- | --- | --- |\n" +
			   string.Join("\n", rows);
	}

	/// <summary>
	/// Rebuilds the list from scratch, primary document first, so repeated calls do not pile up
	/// duplicates and FirstOrDefault elsewhere always yields the primary.
	/// </summary>
	private static void BuildSwaggerDocuments(string primaryDocumentName)
	{
		lock (_swaggerDocumentsLock)
		{
			_swaggerDocuments.Clear();

			_swaggerDocuments.Add(new SwaggerDocumentInfo
			{
				Name = primaryDocumentName,
				Title = "EasyDataCore Web API Docs"
			});

			foreach (var assemblyName in GetControllerAssemblyNames())
			{
				_swaggerDocuments.Add(new SwaggerDocumentInfo
				{
					Name = GetModuleSwaggerDocumentName(assemblyName),
					Title = GetModuleSwaggerDocumentTitle(assemblyName)
				});
			}
		}
	}

	/// <summary>
	/// Adds every XML file in the folder to the Swagger comments. The added list deduplicates by
	/// file name across calls, so the first folder that holds a given file name wins.
	/// </summary>
	private static void IncludeXmls(
		Swashbuckle.AspNetCore.SwaggerGen.SwaggerGenOptions swagger,
		string folder,
		List<string> added)
	{
		var xmlFiles = Directory.EnumerateFiles(folder, "*.xml");

		foreach (var file in xmlFiles)
		{
			var fileName = Path.GetFileName(file);
			var xmlPath = Path.Combine(folder, fileName);

			// A null list disables deduplication.
			if (added is not null && added.Contains(fileName))
				continue;

			try
			{
				// The true argument also pulls controller-level summaries from the file into tag
				// descriptions.
				swagger.IncludeXmlComments(xmlPath, true);
				added?.Add(fileName);
			}
			catch (Exception ex)
			{
				var title = $"xml file (${xmlPath}) corrupted by the gulpFile copy: " +
							$"insert try/catch block to avoid application work. Error: ${ex.Message}";

				// A broken file is only traced and the loop continues, so one bad XML file does
				// not stop startup.
				DiagnosticItem.Trace(
					new DiagnosticItem
					{
						Type = typeof(ModuleDefinition),
						Text = title
					},
					true, true, default, false, true
				);
			}
		}
	}

	/// <summary>
	/// Publishes the JSON specs at api-docs/{documentName}/swagger.json, one Swagger UI entry per
	/// document, a ReDoc page for the primary document at api-docs and one per module document at
	/// api-docs-redoc/{name}.
	/// </summary>
	public override void ConfigureApplication(IApplicationBuilder builder, IServiceProvider provider)
	{
		builder.UseSwagger(c =>
		{
			c.RouteTemplate = "api-docs/{documentName}/swagger.json";
			c.OpenApiVersion = Microsoft.OpenApi.OpenApiSpecVersion.OpenApi3_1; // Versione 3
		});

		builder.UseSwaggerUI(c =>
		{
			c.RoutePrefix = "api-docs-ui";

			// The list must already have been built by ConfigureServices; an empty list leaves the
			// UI with no definitions.
			lock (_swaggerDocumentsLock)
			{
				foreach (var document in _swaggerDocuments)
				{
					c.SwaggerEndpoint($"/api-docs/{document.Name}/swagger.json", document.Title);
				}
			}

			c.DocumentTitle = "EasyDataCore API UI";
			c.DisplayOperationId();

			// Suppress "No operations defined in spec!" for filtered module documents.
			c.HeadContent = @"
<script>
(function () {
    function hideNoOperationsMessage() {
        var walker = document.createTreeWalker(document.body, NodeFilter.SHOW_TEXT, null);
        var node;
        while ((node = walker.nextNode())) {
            if (node.nodeValue && node.nodeValue.trim() === 'No operations defined in spec!') {
                var block = node.parentElement;
                if (block)
                    block.style.display = 'none';
            }
        }
    }
    window.addEventListener('load', function () {
        hideNoOperationsMessage();
        new MutationObserver(hideNoOperationsMessage).observe(document.body, { childList: true, subtree: true });
    });
})();
</script>";
		});

		builder.UseReDoc(c =>
		{
			c.DocumentTitle = "REDOC EasyDataCore API Documentation";
			c.RoutePrefix = "api-docs";
			// The spec URL is tied to the primary document name "v3" set in ConfigureServices;
			// changing one means changing the other.
			c.SpecUrl = "/api-docs/v3/swagger.json";
		});

		List<SwaggerDocumentInfo> redocDocuments;
		// The non-primary documents are copied under the lock so that the ReDoc registrations
		// below run without holding it.
		lock (_swaggerDocumentsLock)
		{
			var primaryDocumentName = _swaggerDocuments.FirstOrDefault()?.Name;

			redocDocuments = _swaggerDocuments
				.Where(d => !string.Equals(d.Name, primaryDocumentName, StringComparison.CurrentCultureIgnoreCase))
				.ToList();
		}

		foreach (var document in redocDocuments)
		{
			var routePrefix = $"api-docs-redoc/{document.Name}";
			var specUrl = $"/api-docs/{document.Name}/swagger.json";

			// routePrefix and specUrl are fresh locals per iteration, so each deferred option
			// callback sees its own document.
			builder.UseReDoc(c =>
			{
				c.DocumentTitle = $"REDOC {document.Title}";
				c.RoutePrefix = routePrefix;
				c.SpecUrl = specUrl;
			});
		}

		builder.UseRouting();
	}

	/// <summary>
	/// BuildSwaggerDocuments must fill the document list before any SwaggerGen options are
	/// resolved, because the SwaggerDoc entries and the predicate read that list.
	/// </summary>
	public override void ConfigureServices(IServiceCollection services, IServiceProvider provider)
	{
		services.AddCommonUI<EmbeddedResourcePublisher>();
		// Camel-case names, case-insensitive reading and enums written as strings shape the JSON
		// that the generated specs describe.
		services.AddMvc().AddJsonOptions(options => {
			options.JsonSerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
			options.JsonSerializerOptions.DictionaryKeyPolicy = JsonNamingPolicy.CamelCase;
			options.JsonSerializerOptions.PropertyNameCaseInsensitive = true;
			options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
		});

		bool activateSwaggerCorrections = true;

		// Arguments are the primary document name, the base folder for XML files, the extensions
		// folder, whether to scan its subfolders, and the plugins folder. The options callback
		// registered inside runs later, when SwaggerGenOptions is first resolved, not when this
		// function is invoked.
		Func<string, string, string, bool, string, bool> addSwaggerGen = (name, path, extensionFolder, includingSubpaths, pluginFolder) =>
		{
		services.AddSwaggerGen(c =>
		{
			if (activateSwaggerCorrections)
			{
				// Orders operations by HTTP method and action name, for example "GET:Index",
				// falling back to the description's text when no Action route value exists.
				c.SwaggerGeneratorOptions.SortKeySelector = (dsc) =>
				{
					if (dsc.ActionDescriptor.RouteValues.TryGetValue("Action", out var actionName))
						return $"{dsc.HttpMethod}:{actionName}";

					return dsc.ToString();
				};

				// When several actions share a path and method, the first one is kept instead of
				// generation failing.
				c.SwaggerGeneratorOptions.ConflictingActionsResolver = (dsc) => dsc.FirstOrDefault();

				// Routes each controller action to exactly one document. For example, a controller
				// in assembly "Foo.Api" that GetControllerAssemblyNames found lands only in
				// "module-Foo.Api" and is hidden from "v3"; an action whose assembly has no module
				// document, such as one whose controller name lacks the "Controller" suffix, falls
				// back to "v3".
				c.DocInclusionPredicate((docName, apiDesc) =>
				{
					if (apiDesc.ActionDescriptor is not Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor action)
						return false;

					var controllerType = action.ControllerTypeInfo?.AsType();
					if (controllerType is null || !typeof(Microsoft.AspNetCore.Mvc.Controller).IsAssignableFrom(controllerType))
						return false;

					var assemblyName = controllerType.Assembly?.GetName()?.Name;

					if (!string.IsNullOrWhiteSpace(assemblyName) &&
						assemblyName.StartsWith("DRATERIA.Authentication", StringComparison.CurrentCultureIgnoreCase))
						return false;

					// A null document name accepts every remaining action.
					if (docName is null)
						return true;

					if (string.IsNullOrWhiteSpace(assemblyName))
						return false;

					var moduleDocumentName = GetModuleSwaggerDocumentName(assemblyName);

					if (string.Equals(docName, name, StringComparison.CurrentCultureIgnoreCase))
						return !ModuleHasSwaggerDocument(moduleDocumentName);

					return string.Equals(docName, moduleDocumentName, StringComparison.CurrentCultureIgnoreCase);
				});
			}

            // Registers one OpenAPI document per list entry, each description carrying links to
            // all the others.
            lock (_swaggerDocumentsLock)
            {
                foreach (var document in _swaggerDocuments)
                {
                    c.SwaggerDoc(document.Name, new Microsoft.OpenApi.OpenApiInfo
                    {
                        Version = "v3",
                        Title = document.Title,
                        Description = BuildSwaggerDocumentDescription("Web API interface for EasyDataCore", document.Name)
                    });
                }
            }

            c.DescribeAllParametersInCamelCase();
            c.EnableAnnotations();

            // Shared across every IncludeXmls call below, so a file name already taken from an
            // earlier folder is skipped later.
            var added = new List<string>();

            IncludeXmls(c, path, added);

            if (!string.IsNullOrWhiteSpace(extensionFolder))
            {
                // Skipping the base folder avoids a second pass over files it already supplied.
                if (extensionFolder != path)
                    IncludeXmls(c, extensionFolder, added);

                if (includingSubpaths)
                {
                    var subFolders = Directory.GetDirectories(extensionFolder);

                    foreach (var subfolder in subFolders)
                    {
                        var extpath = Path.Combine(extensionFolder, subfolder);
                        IncludeXmls(c, extpath, added);
                    }
                }
            }

            // Each package folder under the plugins folder, apart from ".dependencies", is
            // resolved to its package and contributes the XML files found beside its assembly.
            if (!string.IsNullOrWhiteSpace(pluginFolder))
            {
                var dirs = Directory.GetDirectories(pluginFolder);

                foreach (var dir in dirs)
                {
                    var packageName = Path.GetFileName(dir);

                    if (string.Equals(packageName, ".dependencies", StringComparison.CurrentCultureIgnoreCase))
                        continue;

                    var package = Packages.IdentifyNuGetPackage(
                        pluginFolder, packageName,
                        null, null, true, null
                    );

                    if (!string.IsNullOrWhiteSpace(package?.PackageFolder))
                    {
                        var pkgPath = Path.GetDirectoryName(package.AssemblyFilePath);
                        IncludeXmls(c, pkgPath, added);
                    }
                }
            }
        });

			return true;
		};

		// Must equal the ReDoc spec URL segment in ConfigureApplication.
		var primaryDocumentName = "v3";
		BuildSwaggerDocuments(primaryDocumentName);

		var env = provider.GetService<Microsoft.AspNetCore.Hosting.IWebHostEnvironment>();
		var config = provider.GetService<IConfiguration>();
		if (env is not null && config is not null)
		{
			var (extValue, pluginValue) = DRATERIA.Core.Internal.IO.FileSystem.GetExtensionsSubFolders();
			// Subfolder scanning stays on when the setting is missing or ToBooleanOrNull yields
			// null.
			var included = (config["Packages:IncludingSubpaths"]?.ToBooleanOrNull()).GetValueOrDefault(true);
			addSwaggerGen.Invoke(primaryDocumentName, AppContext.BaseDirectory, extValue, included, pluginValue);
		}
		else
		{
			// Without environment or configuration, only the application base directory is scanned
			// for XML files.
			addSwaggerGen.Invoke(primaryDocumentName, AppContext.BaseDirectory, null, false, null);
		}

		if (activateSwaggerCorrections)
		{
			// Replaces the default provider registered by AddSwaggerGen with
			// CustomSwaggerGenerator as a transient service.
			var swProvider = services.FirstOrDefault(d => d.ServiceType == typeof(Swashbuckle.AspNetCore.Swagger.ISwaggerProvider));
			services.Remove(swProvider);
			services.AddTransient<Swashbuckle.AspNetCore.Swagger.ISwaggerProvider, DRATERIA.Documentation.Swagger.CustomSwaggerGenerator>();
		}
	}

	public override void ConfigureScripts(IResourceManager resources) { }
}
