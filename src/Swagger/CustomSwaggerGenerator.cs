/*
 * Extends the Swashbuckle generator so that API actions with no HTTP method still appear in the
 * generated documents, listed as GET. At construction it walks every action description from the
 * provider. It keeps those that have no method, are not dropped as obsolete, and pass the
 * inclusion predicate when called with a null document name. It then sets their method to GET.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace DRATERIA.Documentation.Swagger
{
    public class CustomSwaggerGenerator : SwaggerGenerator
    {
        public CustomSwaggerGenerator(
            IApiDescriptionGroupCollectionProvider apiDescriptionsProvider, 
            ISchemaGenerator schemaGenerator, 
            SwaggerGeneratorOptions options)
            : base(options, apiDescriptionsProvider, schemaGenerator)
        {
            string documentName = null;

            // Actions without an HttpMethod are exposed as GET
            foreach (var apiDesc in apiDescriptionsProvider.ApiDescriptionGroups.Items
                .SelectMany(group => group.Items)
                .Where(apiDesc => string.IsNullOrEmpty(apiDesc.HttpMethod))
                .Where(apiDesc => !options.IgnoreObsoleteActions || !apiDesc.CustomAttributes().OfType<ObsoleteAttribute>().Any())
                .Where(apiDesc => options.DocInclusionPredicate(documentName, apiDesc)))
            {
                apiDesc.HttpMethod = "GET";
            }
        }
    }
}
