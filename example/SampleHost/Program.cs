// The example host: does the host platform's part for the documentation module, and no more.
using DRATERIA.Documentation;
using DRATERIA.ExtCore.Infrastructure;
using DRATERIA.ExtCore.Infrastructure.Actions;
using SampleHost.Components;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

// Set before the module is configured, so code that reads AssemblyManager.LoadedAssemblies, such
// as the documentation reader, sees both the module's assembly and this host's.
AssemblyManager.LoadedAssemblies = new[] { typeof(ModuleDefinition).Assembly, typeof(Program).Assembly };
var module = new ModuleDefinition();
// A separate provider holding only the environment and the configuration, handed to the module's
// ConfigureServices because the app's own provider exists only after Build.
var platformServices = new DefaultServiceProviderFactory().CreateServiceProvider(new ServiceCollection()
    .AddSingleton(builder.Environment)
    .AddSingleton<IConfiguration>(builder.Configuration));
((IConfigureServicesAction)module).ConfigureServices(builder.Services, platformServices);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.UseStaticFiles();
module.ConfigureApplication(app, app.Services);
app.UseAntiforgery();
app.MapControllers();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
