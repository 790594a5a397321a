/*
 * Checks the rules beneath the device calls one at a time: the start-up checks on credentials and
 * BaseUrl, shift calls repeated on an already open or closed shift, the drawer limit on pay-outs,
 * and the turning of API error bodies into DeviceException messages and shift flags. It also
 * covers copying a receipt response into the host's result, splitting a position whose cost its
 * price cannot produce, parsing QR text, cloning requests and gzip request bodies. Device tests go
 * through TestHost; the other tests call the helpers directly, and the gzip test stops its request
 * at CapturingHandler, so no network is involved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Extensions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;
using Xunit;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    public sealed class RuleTests
    {
        [Theory]
        [InlineData("0000", "secret")]
        [InlineData("1234", "wrong")]
        public void StartFailsOnAWrongPinOrPassword(string pin, string password)
        {
            // Both rows expect the failure at Start, not when the host is built, so the pin and
            // password are checked only once the device starts.
            using var host = new TestHost(pin, password);
            Assert.Throws<DeviceException>(() => host.Device.Start());
        }

        [Fact]
        public void AnInvalidBaseUrlIsRefusedAtStart()
        {
            using var host = new TestHost();
            // Set changes only host.Settings; Setup has to pass them to the device before Start
            // meets the ftp address, and the error is expected to name the setting.
            host.Set("BaseUrl", "ftp://127.0.0.1");
            host.Device.Setup(host.Settings);
            var error = Assert.Throws<DeviceException>(() => host.Device.Start());
            Assert.Contains("BaseUrl", error.Message);
        }

        [Fact]
        public void OpeningAnOpenShiftAndClosingAClosedOneAreNotErrors()
        {
            using var host = new TestHost();
            host.Device.Start();
            host.Device.DoOpenSession(new OpenSessionTask(), host.Cashier, host.View);
            // A second opening on an open shift returns a result with no document number rather
            // than throwing.
            Assert.Null(host.Device.DoOpenSession(new OpenSessionTask(), host.Cashier, host.View).DocumentNumber);
            host.Device.DoZReport(null, new ZReportTask(), host.Cashier, host.View);
            // Likewise, a second Z report on the already closed shift yields no document number
            // and no error.
            Assert.Null(host.Device.DoZReport(null, new ZReportTask(), host.Cashier, host.View).DocumentNumber);
        }

        [Fact]
        public void AWithdrawalBeyondTheDrawerIsRefused()
        {
            using var host = new TestHost();
            host.Device.Start();
            host.Device.DoOpenSession(new OpenSessionTask(), host.Cashier, host.View);
            host.Device.DoPayIn(new PayInTask { Sum = 10m }, host.Cashier, host.View);
            // After a 10 pay-in, a pay-out of 11, one more than the drawer holds, is refused with
            // a "Not enough cash" message.
            var error = Assert.Throws<DeviceException>(() => host.Device.DoPayOut(new PayOutTask { Sum = 11m }, host.Cashier, host.View));
            Assert.Contains("Not enough cash", error.Message);
        }

        [Fact]
        public void ApiErrorBodiesBecomeResults()
        {
            var trimmed = ApiResult<XReportResponse>.Failure(new ApiErrorResponse { ErrorCode = 4000, Message = "Shift not opened. " });
            // EnsureSuccess uses the body's Message, trimmed of its trailing space and full stop:
            // "Shift not opened. " becomes "Shift not opened".
            Assert.Equal("Shift not opened", Assert.Throws<DeviceException>(() => trimmed.EnsureSuccess()).Message);
            var unknown = ApiResult<XReportResponse>.Failure(new ApiErrorResponse { ErrorCode = 777 });
            // With no Message in the body, the error code 777 is expected to appear in the text
            // instead.
            Assert.Contains("777", Assert.Throws<DeviceException>(() => unknown.EnsureSuccess()).Message);

            // Of these three bodies, only Conflict paired with 40011 counts as an already opened
            // shift; 4011 under Unauthorized and 4000 under BadRequest do not.
            Assert.True(ApiResult<OpenShiftResponse>.Failure(new ApiErrorResponse { HttpStatus = HttpStatusCode.Conflict, ErrorCode = 40011 }).IsShiftAlreadyOpened());
            Assert.False(ApiResult<OpenShiftResponse>.Failure(new ApiErrorResponse { HttpStatus = HttpStatusCode.Unauthorized, ErrorCode = 4011 }).IsShiftAlreadyOpened());
            Assert.False(ApiResult<OpenShiftResponse>.Failure(new ApiErrorResponse { HttpStatus = HttpStatusCode.BadRequest, ErrorCode = 4000 }).IsShiftAlreadyOpened());
            // The 40918 code alone, with no HTTP status set, is enough for IsSessionAlreadyClosed,
            // which is false for a successful result.
            Assert.True(ApiResult<CloseShiftResponse>.Failure(new ApiErrorResponse { ErrorCode = 40918 }).IsSessionAlreadyClosed());
            Assert.False(ApiResult<CloseShiftResponse>.Success(new CloseShiftResponse()).IsSessionAlreadyClosed());

#pragma warning disable CS0618
            // GetMessage is marked obsolete, hence the CS0618 suppression; it gives text for a
            // known code and null for 4001.
            Assert.NotNull(ApiErrors.GetMessage(ApiErrors.PinVerificationFailed));
            Assert.Null(ApiErrors.GetMessage(4001));
#pragma warning restore CS0618
        }

        [Fact]
        public void ReceiptResponseFillsTheHostResult()
        {
            // All eleven constructor arguments are null, so every asserted field comes from
            // UpdateWith: FdNumber 7 becomes the string "7", ShiftNumber 3 the Session,
            // TicketNumber 5 the SaleNumber, RegistrationNumber the SerialNumber and FmNumber the
            // FnSerialNumber.
            var result = new Brarovo.Front.Api.Data.Device.Results.CashRegisterResult(null, null, null, null, null, null, null, null, null, null, null).UpdateWith(new ReceiptResponse
            {
                FdNumber = 7,
                FiscalMark = "0001",
                FmNumber = "FM1",
                ShiftNumber = 3,
                TicketNumber = 5,
                RegistrationNumber = "REG"
            });

            Assert.Equal(("7", 3, 5, "REG", "FM1"), (result.DocumentNumber, result.Session, result.SaleNumber, result.SerialNumber, result.FnSerialNumber));
        }

        [Fact]
        public void KopekGapsAreSpreadBySplittingAPosition()
        {
            // 3.33 × 3 is 9.99, a kopek short of the 10.00 cost, and no two-decimal price times 3
            // makes exactly 10.00.
            var positions = new List<ReceiptPosition>
            {
                new ReceiptPosition { Name = "Tea", Price = 3.33m, Quantity = 3m, Cost = 10.00m }
            };

            // The gap is expected to be closed by splitting Tea into two positions; the test
            // checks only that there are two and that their costs still add up to 10.00.
            ReceiptRequestExtensions.ApplyPrepaymentDiscount(10.00m, 0m, positions, new RecordingLog());

            Assert.Equal(2, positions.Count);
            Assert.Equal(10.00m, positions[0].Cost + positions[1].Cost);
        }

        [Fact]
        public void FiscalQrTextIsParsedOrRefused()
        {
            // Leading zeros are dropped, so fd_number 0042 reads as 42; a zero fd_number, a
            // missing fn_number and blank text each throw DeviceException.
            Assert.Equal((42, "AB1"), "http://x/t?fd_number=0042&fn_number=AB1".ParseFiscalQrCode());
            Assert.Throws<DeviceException>(() => "http://x/t?fd_number=0&fn_number=AB1".ParseFiscalQrCode());
            Assert.Throws<DeviceException>(() => "http://x/t?fd_number=5".ParseFiscalQrCode());
            Assert.Throws<DeviceException>(() => " ".ParseFiscalQrCode());
        }

        [Fact]
        public void ARequestCanBeClonedAgainAfterAnEarlierCloneIsDisposed()
        {
            // The relative URI is never sent; the request only serves as the source for Clone.
            using var request = new HttpRequestMessage(HttpMethod.Post, "driver/cash-transaction/deposit")
            {
                Content = new StringContent("{\"amount\":10}", Encoding.UTF8, "application/json")
            };
            // After the first clone is disposed, the original must still give a second clone with
            // the same body and content type.
            using (request.Clone())
            {
            }

            using var resent = request.Clone();
            Assert.Equal("{\"amount\":10}", resent.Content.ReadAsStringAsync().Result);
            Assert.Equal("application/json", resent.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public async Task GzipHandlerCompressesTheRequestBody()
        {
            var inner = new CapturingHandler();
            // GzipCompressingHandler sits in front of CapturingHandler, so the body is captured
            // after compression and nothing is sent to 127.0.0.1.
            using var client = new HttpClient(new GzipCompressingHandler(inner));
            await client.PostAsync("http://127.0.0.1/v1/metrics", new StringContent("payload", Encoding.UTF8, "application/json"));

            Assert.Contains("gzip", inner.Encoding);
            using var gzip = new GZipStream(new MemoryStream(inner.Body), CompressionMode.Decompress);
            // The Content-Encoding header has to name gzip, and the captured bytes have to inflate
            // back to the text that was posted.
            Assert.Equal("payload", new StreamReader(gzip).ReadToEnd());
        }

        /// <summary>
        /// Records the Content-Encoding values and body bytes of the last request and answers 200
        /// OK without any network call.
        /// </summary>
        private sealed class CapturingHandler : HttpMessageHandler
        {
            public byte[] Body { get; private set; }

            public ICollection<string> Encoding { get; private set; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Encoding = request.Content.Headers.ContentEncoding;
                Body = await request.Content.ReadAsByteArrayAsync(cancellationToken);
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
        }
    }
}
