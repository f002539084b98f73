/*
 * Integration tests that start the module in an in-memory ASP.NET Core host and read what it
 * serves: per-module and primary OpenAPI documents, Swagger UI and ReDoc pages, and MVC JSON.
 * ForecastController and InstalledController are the documented API. InstalledController's
 * summaries come only from XML files that a test writes into the extensions and plugins folders.
 * StartAsync reproduces the platform's order: register the module's services with a separate
 * platform provider, build the app, configure it, map controllers and start.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using DRATERIA.Core.Enums;
using DRATERIA.ExtCore.Infrastructure.Actions;
using DRATERIA.Presentation.Component.Base;

namespace DRATERIA.Documentation.Tests;

/// <summary>
/// Forecast carries this enum so the JSON test can see that enum values are written as names.
/// </summary>
public enum Weather { Sunny, Rainy }

public class Forecast
{
    public Weather TodayWeather { get; set; }
}

/// <summary>The API that the module documents in the tests.</summary>
[Route("api/forecast")]
public class ForecastController : Controller
{
    /// <summary>Tells today's weather.</summary>
    [HttpGet("today")]
    public Forecast Today() => new() { TodayWeather = Weather.Rainy };

    /// <summary>Answers every HTTP method.</summary>
    [Route("any")]
    public string Any() => "any";
}

/// <summary>Documented only by the XML files that the test puts in the extensions and plugins folders.</summary>
[Route("api/installed")]
public class InstalledController : Controller
{
    [HttpGet("extension")]
    public string Extension() => "extension";

    [HttpGet("plugin")]
    public string Plugin() => "plugin";
}

public class ModuleTests
{
    /// <summary>
    /// The tests expect the module document to be named after the test assembly, which StartAsync
    /// sets as the application name.
    /// </summary>
    private const string ModuleDocument = "module-DRATERIA.Documentation.Tests";

    // Loads the module as the host platform does.
    private static async Task<HttpClient> StartAsync()
    {
        // Without this, ApplicationName would default to the entry assembly, the test runner,
        // rather than the test assembly.
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(ModuleTests).Assembly.GetName().Name });
        builder.WebHost.UseTestServer();
        var module = new ModuleDefinition();
        // The module receives the environment and configuration through this separate provider, as
        // its second ConfigureServices argument, apart from the app's own services.
        var platform = new ServiceCollection()
            .AddSingleton(builder.Environment)
            .AddSingleton<IConfiguration>(builder.Configuration)
            .BuildServiceProvider();
        ((IConfigureServicesAction)module).ConfigureServices(builder.Services, platform);
        var app = builder.Build();
        // Configuration has to follow Build. MapControllers then makes the test controllers
        // answer.
        module.ConfigureApplication(app, app.Services);
        app.MapControllers();
        await app.StartAsync();
        return app.GetTestClient();
    }

    [Fact]
    public async Task ModuleDocumentListsTheControllerAndThePrimaryLinksIt()
    {
        var client = await StartAsync();

        using var module = JsonDocument.Parse(await client.GetStringAsync($"/api-docs/{ModuleDocument}/swagger.json"));
        var paths = module.RootElement.GetProperty("paths");
        Assert.Equal("Tells today's weather.", paths.GetProperty("/api/forecast/today").GetProperty("get").GetProperty("summary").GetString());
        // Any has only [Route], so it answers every HTTP method, yet the document lists it under
        // "get" alone.
        Assert.Equal(new[] { "get" }, paths.GetProperty("/api/forecast/any").EnumerateObject().Select(p => p.Name));

        using var primary = JsonDocument.Parse(await client.GetStringAsync("/api-docs/v3/swagger.json"));
        // The primary document holds no paths of its own. Its description links to each module's
        // ReDoc page, and each module description links back to "/api-docs".
        Assert.Empty(primary.RootElement.GetProperty("paths").EnumerateObject());
        Assert.Contains($"[ReDoc](/api-docs-redoc/{ModuleDocument})", primary.RootElement.GetProperty("info").GetProperty("description").GetString());
        Assert.Contains("[ReDoc](/api-docs)", module.RootElement.GetProperty("info").GetProperty("description").GetString());
    }

    [Fact]
    public async Task XmlCommentsComeFromExtensionSubfoldersAndPluginPackages()
    {
        static void WriteDocs(string folder, string file, string action, string summary)
        {
            Directory.CreateDirectory(folder);
            // Writes a minimal XML documentation file whose member id "M:Type.Method" fits a
            // parameterless action.
            File.WriteAllText(Path.Combine(folder, file), $"<doc><members><member name=\"M:{typeof(InstalledController).FullName}.{action}\"><summary>{summary}</summary></member></members></doc>");
        }
        var (extensions, plugins) = DRATERIA.Core.Internal.IO.FileSystem.GetExtensionsSubFolders();
        WriteDocs(Path.Combine(extensions, "Sub"), "ExtensionDocs.xml", "Extension", "From the extensions.");
        WriteDocs(Path.Combine(plugins, "Package"), "Package.xml", "Plugin", "From the package.");
        // The plugin XML sits next to an empty DLL of the same name in its package folder. The
        // test expects the XML to be read in that layout.
        File.WriteAllBytes(Path.Combine(plugins, "Package", "Package.dll"), Array.Empty<byte>());
        // The host starts only after the XML files are in place, so they exist when it builds the
        // documents.
        var client = await StartAsync();

        using var module = JsonDocument.Parse(await client.GetStringAsync($"/api-docs/{ModuleDocument}/swagger.json"));
        var paths = module.RootElement.GetProperty("paths");
        Assert.Equal("From the extensions.", paths.GetProperty("/api/installed/extension").GetProperty("get").GetProperty("summary").GetString());
        Assert.Equal("From the package.", paths.GetProperty("/api/installed/plugin").GetProperty("get").GetProperty("summary").GetString());
    }

    [Fact]
    public async Task SwaggerUiAndRedocPagesAreServed()
    {
        var client = await StartAsync();

        Assert.Contains($"/api-docs/{ModuleDocument}/swagger.json", await client.GetStringAsync("/api-docs-ui/index.js"));
        // The primary ReDoc page and its script are served under "/api-docs", and each module's
        // ReDoc page is served under "/api-docs-redoc/{document}".
        Assert.Contains("<title>REDOC EasyDataCore API Documentation</title>", await client.GetStringAsync("/api-docs/index.html"));
        Assert.Contains("/api-docs/v3/swagger.json", await client.GetStringAsync("/api-docs/index.js"));
        Assert.Contains("<title>REDOC DRATERIA.Documentation.Tests Web API Docs</title>", await client.GetStringAsync($"/api-docs-redoc/{ModuleDocument}/index.html"));
        Assert.Contains($"/api-docs/{ModuleDocument}/swagger.json", await client.GetStringAsync($"/api-docs-redoc/{ModuleDocument}/index.js"));
    }

    [Fact]
    public async Task MvcJsonIsCamelCaseWithEnumNames()
    {
        var client = await StartAsync();

        // Property names come out in camelCase and the enum as its name "Rainy", not its number.
        Assert.Equal("{\"todayWeather\":\"Rainy\"}", await client.GetStringAsync("/api/forecast/today"));
    }

    [Fact]
    public void MenuPutsWebApiUnderIntegrations()
    {
        var menu = new DRATERIA.Presentation.Type.Menu();
        // The menu holds exactly one item, under the Integrations node, and its URL is the
        // rendered-page URL of the Documentation page.
        var item = Assert.Single(menu.MenuItems);
        Assert.Equal(NavNodeType.Integrations, menu.NodeParent);
        Assert.Equal("Web Api", item.Title);
        Assert.Equal(PrimitiveElement.GetRenderPageUrl<DRATERIA.Documentation.Components.Pages.Documentation>(), item.Url);
    }
}
