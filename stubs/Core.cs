// Stand-in for the host platform: the core types that a module is loaded and configured through.
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using DRATERIA.Core.Enums;
using DRATERIA.Core.Interfaces;

namespace DRATERIA.Core.Enums
{
    public enum ModuleType { Documentation }
    public enum ModuleVisibility { Frontend }
    public enum NavNodeType { Integrations }
    public enum SequencePriority { GoIn3 = 3 }
    public enum IconType { Globe }
    public enum OriginType { Module }
    public enum CodeLanguage { MARKDOWN }
}

namespace DRATERIA.Core.Interfaces
{
    /// <summary>The scripts and styles that the host adds to its pages.</summary>
    public interface IResourceManager { }

    /// <summary>A menu entry.</summary>
    public interface INavItem
    {
        string Url { get; }
        string Title { get; }
        DRATERIA.Presentation.Types.Icon Icon { get; }
    }
}

namespace DRATERIA.Core.Modules
{
    /// <summary>A module that the host loads, configures and shows.</summary>
    public abstract class ModuleBase
    {
        public abstract ModuleType ModuleType { get; }
        public abstract ModuleVisibility ModuleVisibility { get; }
        public virtual bool EnableMvc() => true;
        public virtual void ConfigureServices(IServiceCollection services, IServiceProvider provider) { }
        public virtual void ConfigureApplication(IApplicationBuilder builder, IServiceProvider provider) { }
        public virtual void ConfigureScripts(IResourceManager resources) { }
    }
}

namespace DRATERIA.ExtCore.Infrastructure.Actions
{
    /// <summary>What the host calls to let a module register its services.</summary>
    public interface IConfigureServicesAction
    {
        void ConfigureServices(IServiceCollection services, IServiceProvider provider);
    }
}

namespace DRATERIA.ExtCore.Infrastructure
{
    public static class AssemblyManager
    {
        /// <summary>The module assemblies that the host loaded; the host sets it.</summary>
        public static IEnumerable<Assembly> LoadedAssemblies { get; set; } = Array.Empty<Assembly>();
    }
}

namespace DRATERIA.Core.Internal.Diagnostic
{
    public class DiagnosticItem
    {
        public Type Type { get; set; }
        public string Text { get; set; }

        /// <summary>Writes the item to <see cref="System.Diagnostics.Trace"/>.</summary>
        public static void Trace(DiagnosticItem item, bool isError, bool withSource, object details, bool notifyUser, bool flush)
        {
            var text = (withSource && item.Type != null ? item.Type.FullName + ": " : "") + item.Text + (details == null ? "" : " " + details);
            if (isError)
                System.Diagnostics.Trace.TraceError(text);
            else
                System.Diagnostics.Trace.TraceInformation(text);
            if (flush)
                System.Diagnostics.Trace.Flush();
        }
    }
}

namespace DRATERIA.Core
{
    public sealed class NuGetPackageInfo
    {
        public string PackageFolder { get; init; }
        public string AssemblyFilePath { get; init; }
    }

    public static class Packages
    {
        /// <summary>
        /// The package installed in <c>pluginsFolder/packageName</c> and its assembly (named
        /// <paramref name="assemblyName"/>, else like the package); null without such a folder or assembly.
        /// </summary>
        public static NuGetPackageInfo IdentifyNuGetPackage(string pluginsFolder, string packageName, string version, string framework, bool searchSubfolders, string assemblyName)
        {
            var folder = Path.Combine(pluginsFolder, packageName);
            if (!Directory.Exists(folder))
                return null;

            var fileName = (assemblyName ?? packageName) + ".dll";
            var assembly = Directory.EnumerateFiles(folder, "*.dll", searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), fileName, StringComparison.OrdinalIgnoreCase));
            return assembly == null ? null : new NuGetPackageInfo { PackageFolder = folder, AssemblyFilePath = assembly };
        }
    }
}

namespace DRATERIA.Core.Internal.IO
{
    public static class FileSystem
    {
        /// <summary>The extensions and plugins folders under the application's base folder, created when missing.</summary>
        public static (string extensions, string plugins) GetExtensionsSubFolders()
        {
            var extensions = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Extensions")).FullName;
            var plugins = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Plugins")).FullName;
            return (extensions, plugins);
        }
    }
}

namespace DRATERIA.CoreBase.Extensions
{
    public static class StringExtensions
    {
        public static bool? ToBooleanOrNull(this string value) => bool.TryParse(value, out var result) ? result : null;
    }
}

namespace DRATERIA.Core.ExtCore.Configure
{
    /// <summary>Serves static files also from the embedded resources of the derived class's assembly.</summary>
    public class CommonUIConfigureOptions : IPostConfigureOptions<StaticFileOptions>
    {
        private readonly IWebHostEnvironment _environment;

        public CommonUIConfigureOptions(IWebHostEnvironment environment) => _environment = environment;

        public void PostConfigure(string name, StaticFileOptions options)
        {
            options.FileProvider = new CompositeFileProvider(
                options.FileProvider ?? _environment.WebRootFileProvider,
                new EmbeddedFileProvider(GetType().Assembly));
        }
    }

    public static class CommonUIServiceCollectionExtensions
    {
        public static IServiceCollection AddCommonUI<T>(this IServiceCollection services) where T : CommonUIConfigureOptions =>
            services.ConfigureOptions<T>();
    }
}
