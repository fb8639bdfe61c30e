// Stand-in for the host framework's HTTP client factory and its logging handler.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UC.Common.Networking
{
    public class HttpClientFactory
    {
        public static HttpClientFactory Default { get; } = new HttpClientFactory();

        /// <summary>
        /// The wrap, where one is given, puts handlers of its own around the client's handler.
        /// </summary>
        public HttpClient CreateHttpClient(Func<HttpMessageHandler, HttpMessageHandler> wrap)
        {
            HttpMessageHandler handler = new HttpClientHandler();
            return new HttpClient(wrap == null ? handler : wrap(handler));
        }
    }

    /// <summary>
    /// Raises Request before each request is sent and Response when its answer comes.
    /// </summary>
    public class HttpClientLoggingHandler : DelegatingHandler
    {
        public class DataEventArgs : EventArgs
        {
            public DataEventArgs(string info, string content)
            {
                Info = info;
                Content = content;
            }

            public string Info { get; }

            public string Content { get; }
        }

        public HttpClientLoggingHandler(HttpMessageHandler inner)
            : base(inner)
        {
        }

        public event EventHandler<DataEventArgs> Request;

        public event EventHandler<DataEventArgs> Response;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            Request?.Invoke(this, new DataEventArgs(request.Method + " " + request.RequestUri, body));
            var response = await base.SendAsync(request, cancellationToken);
            Response?.Invoke(this, new DataEventArgs((int)response.StatusCode + " " + request.RequestUri,
                                                     await response.Content.ReadAsStringAsync(cancellationToken)));
            return response;
        }
    }
}
