/*
 * Passes the hosting environment to CommonUIConfigureOptions; ConfigureServices registers it
 * through AddCommonUI.
 */
using Microsoft.AspNetCore.Hosting;
using DRATERIA.Core.ExtCore.Configure;

namespace DRATERIA.Documentation
{
    public class EmbeddedResourcePublisher : CommonUIConfigureOptions
    {
        public EmbeddedResourcePublisher(IWebHostEnvironment environment) : base(environment)
        {
        }
    }
}
