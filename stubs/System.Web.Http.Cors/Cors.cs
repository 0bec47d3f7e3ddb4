// Stand-in for Web API CORS (not in Mono's Web API): EnableCorsAttribute and the EnableCors
// extension. A message handler answers preflight OPTIONS and adds the Access-Control-Allow-*
// headers to the answers of requests that carry an Origin.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Cors;

namespace System.Web.Http.Cors
{
    /// <summary>
    /// Answers CORS from the one policy given to EnableCors: a listed Origin gets
    /// Access-Control-Allow-Origin on its answer, and a preflight OPTIONS is answered with 200
    /// before reaching any controller.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = origins;
            Headers = headers;
            Methods = methods;
        }

        public string Origins { get; private set; }
        public string Headers { get; private set; }
        public string Methods { get; private set; }
    }

    internal class CorsMessageHandler : DelegatingHandler
    {
        private readonly EnableCorsAttribute policy;

        public CorsMessageHandler(EnableCorsAttribute policy)
        {
            this.policy = policy;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!request.Headers.Contains("Origin"))
                return base.SendAsync(request, cancellationToken);
            string origin = request.Headers.GetValues("Origin").First();
            // Here a preflight from an unlisted origin goes on down the pipeline, while Web API
            // answers it with 400.
            if (policy.Origins != "*" && !policy.Origins.Split(',').Select(o => o.Trim()).Contains(origin))
                return base.SendAsync(request, cancellationToken);

            if (request.Method == HttpMethod.Options && request.Headers.Contains("Access-Control-Request-Method"))
            {
                var preflight = new HttpResponseMessage(HttpStatusCode.OK);
                AddHeaders(preflight, origin);
                string method = request.Headers.GetValues("Access-Control-Request-Method").First();
                preflight.Headers.Add("Access-Control-Allow-Methods", policy.Methods == "*" ? method : policy.Methods);
                string headers = request.Headers.Contains("Access-Control-Request-Headers")
                    ? string.Join(",", request.Headers.GetValues("Access-Control-Request-Headers")) : null;
                if (!string.IsNullOrEmpty(headers))
                    preflight.Headers.Add("Access-Control-Allow-Headers", policy.Headers == "*" ? headers : policy.Headers);
                var done = new TaskCompletionSource<HttpResponseMessage>();
                done.SetResult(preflight);
                return done.Task;
            }
            return base.SendAsync(request, cancellationToken).ContinueWith(t =>
            {
                AddHeaders(t.Result, origin);
                return t.Result;
            }, cancellationToken);
        }

        private void AddHeaders(HttpResponseMessage response, string origin)
        {
            response.Headers.Add("Access-Control-Allow-Origin", policy.Origins == "*" ? "*" : origin);
        }
    }
}

namespace System.Web.Http
{
    public static class HttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicy)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicy));
        }
    }
}
