/*
 * A handler that gzip-compresses each outgoing request body before passing the request to the
 * inner handler. The body is wrapped in GzipContent, which keeps the original Content-Type and
 * adds Content-Encoding: gzip. Compression happens while the content is serialized. The length is
 * reported as unknown, so no Content-Length is computed in advance.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry
{
    internal sealed class GzipCompressingHandler : DelegatingHandler
    {
        public GzipCompressingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Content != null)
            {
                var contentType = request.Content.Headers.ContentType;
                // Only Content-Type is carried over from the original content headers. The wrapper
                // takes ownership of the original content and disposes it.
                request.Content = new GzipContent(request.Content, contentType);
            }

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private sealed class GzipContent : HttpContent
        {
            private readonly HttpContent originalContent;

            public GzipContent(HttpContent originalContent, MediaTypeHeaderValue contentType)
            {
                this.originalContent = originalContent;

                Headers.ContentType = contentType;
                Headers.ContentEncoding.Add("gzip");
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                // Fastest trades compression ratio for speed. Disposing the GZipStream writes the
                // gzip trailer before serialization completes.
                using (var gzip = new GZipStream(stream, CompressionLevel.Fastest, leaveOpen: true))
                {
                    // leaveOpen: true keeps the target stream open after the compressor is disposed.
                    await originalContent.CopyToAsync(gzip).ConfigureAwait(false);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // The compressed size is unknown until compression runs, so returning false lets
                // the request be sent without a Content-Length.
                length = -1;
                return false;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Disposing the wrapper also disposes the content it replaced.
                    originalContent.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
