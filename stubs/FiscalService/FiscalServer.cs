/*
 * Stand-in for the remote fiscal service and the OpenTelemetry collector. It serves the driver/...
 * paths that the plug-in's ApiClient and handlers call, keeps one shift, the cash drawer and the
 * receipt numbering in memory, and accepts gzip-compressed OTLP exports on /v1/metrics and /v1/traces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FiscalService
{
    /// <summary>
    /// Loopback HTTP server with the state of one cash register.
    /// </summary>
    public sealed class FiscalServer : IDisposable
    {
        private const string FiscalModuleNumber = "FM0000000001";
        private static readonly int[] VatPercents = { 0, 12 };
        private static readonly int[] StPercents = { 0, 1, 2, 3, 5 };
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly string registrationNumber;
        private readonly string pin;
        private readonly string login;
        private readonly string password;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly Dictionary<int, decimal> receiptTotals = new Dictionary<int, decimal>();
        private bool pinVerified;
        private bool shiftOpened;
        private DateTime shiftOpenedAt;
        private int shiftNumber;
        private int fdNumber;
        private int ticketNumber;
        private decimal drawer;
        private decimal depositTotal;
        private int depositCount;
        private decimal withdrawTotal;
        private int withdrawCount;
        private readonly Dictionary<string, decimal[]> operations = new Dictionary<string, decimal[]>();

        public FiscalServer(int port, string registrationNumber, string pin, string login, string password)
        {
            this.registrationNumber = registrationNumber;
            this.pin = pin;
            this.login = login;
            this.password = password;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        /// <summary>
        /// Paths and byte counts of the telemetry exports received so far.
        /// </summary>
        public List<string> TelemetryExports { get; } = new List<string>();

        /// <summary>
        /// Starts listening; each request is served on the thread pool.
        /// </summary>
        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        /// <summary>
        /// Answers one request as JSON; a failure inside becomes an HTTP 400 error body.
        /// </summary>
        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            int status;
            JToken answer;
            try
            {
                if (path.EndsWith("/v1/metrics") || path.EndsWith("/v1/traces"))
                {
                    (status, answer) = ReceiveTelemetry(path, request);
                }
                else
                {
                    string text;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        text = reader.ReadToEnd();
                    }

                    var body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                    lock (sync)
                    {
                        (status, answer) = Route(path, request, body);
                    }
                }
            }
            catch (Exception ex)
            {
                (status, answer) = Error(HttpStatusCode.BadRequest, 4000, ex.Message);
            }

            Console.WriteLine($"{request.HttpMethod} {path} -> {status}");
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
            {
                // The server was stopped while the answer was on its way.
            }
        }

        /// <summary>
        /// Unzips an OTLP export and records its path and size.
        /// </summary>
        private (int, JToken) ReceiveTelemetry(string path, HttpListenerRequest request)
        {
            using var unzipped = new MemoryStream();
            if (string.Equals(request.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
            {
                using var gzip = new GZipStream(request.InputStream, CompressionMode.Decompress);
                gzip.CopyTo(unzipped);
            }
            else
            {
                request.InputStream.CopyTo(unzipped);
            }

            var entry = $"{path} {unzipped.Length} bytes";
            lock (TelemetryExports)
            {
                TelemetryExports.Add(entry);
            }

            Console.WriteLine($"Telemetry export: {entry}");
            return (200, new JObject());
        }

        /// <summary>
        /// Every driver path but verify-pin and auth needs a verified PIN and a known token.
        /// </summary>
        private (int, JToken) Route(string path, HttpListenerRequest request, JObject body)
        {
            var route = path.Substring(Math.Max(0, path.IndexOf("driver/", StringComparison.Ordinal)));
            switch (route)
            {
                case "driver/verify-pin":
                    return VerifyPin(body);
                case "driver/auth":
                    return Auth(body);
            }

            if (!pinVerified)
            {
                return Error(HttpStatusCode.NotFound, 40417, "PIN is not verified");
            }

            var token = request.Headers["Authorization"];
            if (token == null || !tokens.Contains(token))
            {
                return Error(HttpStatusCode.Unauthorized, 4011, "Unauthorized");
            }

            switch (route)
            {
                case "driver/state-shift":
                    return (200, new JObject
                    {
                        ["shiftOpened"] = shiftOpened,
                        ["openShiftDateTime"] = shiftOpened ? shiftOpenedAt : null,
                        ["fmExpirationDate"] = DateTime.Today.AddYears(1)
                    });
                case "driver/open-shift":
                    return OpenShift();
                case "driver/close-shift":
                    return CloseShift();
                case "driver/x-report":
                    return shiftOpened ? (200, ShiftReport("X_REPORT")) : Error(HttpStatusCode.BadRequest, 40918, "Shift is closed");
                case "driver/cash-transaction":
                    return (200, new JObject
                    {
                        ["totalAmount"] = drawer,
                        ["withdrawTotal"] = withdrawTotal,
                        ["withdrawCount"] = withdrawCount,
                        ["depositTotal"] = depositTotal,
                        ["depositCount"] = depositCount
                    });
                case "driver/cash-transaction/deposit":
                case "driver/cash-transaction/withdraw":
                    return CashOperation(route.EndsWith("deposit"), body.Value<decimal>("amount"));
                case "driver/cash-register/available-tax-rates":
                    return (200, TaxRates());
                case "driver/cash-register/receipt":
                    return Receipt(request, body);
                default:
                    return Error(HttpStatusCode.NotFound, 4040, $"Unknown path {path}");
            }
        }

        /// <summary>
        /// Checks the registration number and PIN the service was started with.
        /// </summary>
        private (int, JToken) VerifyPin(JObject body)
        {
            if (body.Value<string>("pin") != pin || body.Value<string>("registrationNumber") != registrationNumber)
            {
                return Error(HttpStatusCode.BadRequest, 4008, "PIN verification failed");
            }

            pinVerified = true;
            return (200, new JObject
            {
                ["registrationNumber"] = registrationNumber,
                ["fiscalModuleNumber"] = FiscalModuleNumber,
                ["fmExpirationDate"] = DateTime.Today.AddYears(1)
            });
        }

        /// <summary>
        /// Checks the login and password and hands out a new token.
        /// </summary>
        private (int, JToken) Auth(JObject body)
        {
            if (body.Value<string>("login") != login || body.Value<string>("password") != password)
            {
                return Error(HttpStatusCode.BadRequest, 4005, "Bad credentials");
            }

            var token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return (200, new JObject
            {
                ["accessToken"] = token,
                ["fullName"] = login,
                ["cashierName"] = login,
                ["tin"] = "00000000000000",
                ["registrationNumber"] = registrationNumber,
                ["fiscalMemoryNumber"] = FiscalModuleNumber,
                ["taxSystemCodes"] = new JArray(0),
                ["calcItemAttrCodes"] = new JArray(0, 1),
                ["locationOriginalAddress"] = "127.0.0.1"
            });
        }

        /// <summary>
        /// Opens the next shift and clears its totals.
        /// </summary>
        private (int, JToken) OpenShift()
        {
            if (shiftOpened)
            {
                return Error(HttpStatusCode.BadRequest, 40011, "Shift is already opened");
            }

            shiftOpened = true;
            shiftOpenedAt = DateTime.Now;
            shiftNumber++;
            operations.Clear();
            var answer = Document("OPEN_SHIFT");
            answer["fdNumber"] = ++fdNumber;
            answer["fiscalMark"] = FiscalMark();
            return (200, answer);
        }

        /// <summary>
        /// Closes the shift with its Z report.
        /// </summary>
        private (int, JToken) CloseShift()
        {
            if (!shiftOpened)
            {
                return Error(HttpStatusCode.BadRequest, 40918, "Shift is closed");
            }

            var answer = ShiftReport("Z_REPORT");
            answer["fdNumber"] = ++fdNumber;
            answer["fiscalMark"] = FiscalMark();
            shiftOpened = false;
            return (200, answer);
        }

        /// <summary>
        /// Deposits into or withdraws from the drawer; nothing is withdrawn beyond it.
        /// </summary>
        private (int, JToken) CashOperation(bool deposit, decimal amount)
        {
            if (amount <= 0)
            {
                return Error(HttpStatusCode.BadRequest, 4000, "Amount must be positive");
            }

            if (!deposit && amount > drawer)
            {
                return Error(HttpStatusCode.BadRequest, 40917, "Not enough cash in the drawer");
            }

            if (deposit)
            {
                drawer += amount;
                depositTotal += amount;
                depositCount++;
            }
            else
            {
                drawer -= amount;
                withdrawTotal += amount;
                withdrawCount++;
            }

            var answer = Document(deposit ? "DEPOSIT" : "WITHDRAW");
            answer["amount"] = amount;
            return (200, answer);
        }

        /// <summary>
        /// One sales tax rate per item attribute code and VAT rate: goods (0) and services (1).
        /// </summary>
        private static JArray TaxRates()
        {
            var rates = new JArray();
            foreach (var (code, vat, st) in new[] { (0, "VAT_0", "ST_0"), (0, "VAT_12", "ST_2"), (1, "VAT_0", "ST_0"), (1, "VAT_12", "ST_2") })
            {
                rates.Add(new JObject { ["vatRate"] = vat, ["stRate"] = st, ["calculationItemAttributeCode"] = code });
            }

            return rates;
        }

        /// <summary>
        /// Sums and numbers a sale or return receipt and adds it to the shift and the drawer.
        /// </summary>
        private (int, JToken) Receipt(HttpListenerRequest request, JObject body)
        {
            if (!int.TryParse(request.Headers["WIDTH-RECEIPT"], out var width) || width <= 0)
            {
                return Error(HttpStatusCode.BadRequest, 4000, "WIDTH-RECEIPT header is required");
            }

            if (!shiftOpened)
            {
                return Error(HttpStatusCode.BadRequest, 40918, "Shift is closed");
            }

            var operationType = body.Value<string>("operationType");
            var positions = (JArray)body["positions"] ?? new JArray();
            if (positions.Count == 0)
            {
                return Error(HttpStatusCode.BadRequest, 4000, "Receipt has no positions");
            }

            var goods = new JArray();
            var printMeta = new JArray();
            var taxes = new Dictionary<(string Type, int Rate), decimal>();
            decimal total = 0;
            foreach (var position in positions)
            {
                var price = position.Value<decimal>("price");
                var quantity = position.Value<decimal>("quantity");
                var cost = Math.Round(price * quantity, 2);
                var vat = position.Value<int>("vat");
                var st = position.Value<int>("st");
                total += cost;
                // Both taxes are included in the cost, so each is its share of it.
                foreach (var tax in new[] { ("VAT", VatPercents[vat]), ("ST", StPercents[st]) })
                {
                    var share = cost * tax.Item2 / (100 + VatPercents[vat] + StPercents[st]);
                    taxes[tax] = (taxes.TryGetValue(tax, out var sum) ? sum : 0) + share;
                }

                goods.Add(new JObject
                {
                    ["goodName"] = position.Value<string>("name"),
                    ["goodPrice"] = price,
                    ["goodQuantity"] = quantity,
                    ["goodCost"] = cost,
                    ["goodBaseCost"] = cost,
                    ["vatRate"] = vat,
                    ["stRate"] = st,
                    ["measure"] = position.Value<string>("measure"),
                    ["sgtin"] = position.Value<string>("sgtin"),
                    ["name"] = position.Value<string>("name")
                });
                printMeta.Add(new JObject { ["name"] = position.Value<string>("name"), ["qty"] = quantity, ["baseSum"] = cost, ["finalSum"] = cost });
            }

            var cash = body.Value<decimal>("totalCashSum");
            var cashless = body.Value<decimal>("totalCashlessSum");
            if (cash + cashless != total)
            {
                return Error(HttpStatusCode.BadRequest, 4000, $"Payments {cash + cashless} do not match the total {total}");
            }

            var isReturn = operationType == "INCOME_RETURN";
            if (isReturn)
            {
                var origin = body.Value<int?>("originFdNumber");
                if (origin == null || !receiptTotals.TryGetValue(origin.Value, out var originTotal) || originTotal < total)
                {
                    return Error(HttpStatusCode.BadRequest, 4000, $"Origin receipt {origin} is unknown or smaller than the return");
                }

                if (cash > drawer)
                {
                    return Error(HttpStatusCode.BadRequest, 40917, "Not enough cash in the drawer");
                }

                receiptTotals[origin.Value] = originTotal - total;
            }
            else if (operationType != "INCOME")
            {
                return Error(HttpStatusCode.BadRequest, 4000, $"Unknown operation type {operationType}");
            }

            drawer += isReturn ? -cash : cash;
            var totals = operations.TryGetValue(operationType, out var known) ? known : operations[operationType] = new decimal[4];
            totals[0]++;
            totals[1] += cash;
            totals[2] += cashless;
            totals[3] += total;
            fdNumber++;
            ticketNumber++;
            receiptTotals[fdNumber] = total;

            var answer = Document("TICKET");
            answer["operationType"] = operationType;
            answer["ticketNumber"] = ticketNumber;
            answer["goods"] = goods;
            answer["paySum"] = body.Value<decimal>("paySum");
            answer["deliverySum"] = body.Value<decimal>("deliverySum");
            answer["cashSum"] = cash;
            answer["cashlessSum"] = cashless;
            answer["payType"] = cashless == 0 ? "CASH" : cash == 0 ? "CASHLESS" : "MIXED";
            answer["taxRateData"] = new JArray(taxes.Select(t => new JObject { ["type"] = t.Key.Type, ["rate"] = t.Key.Rate, ["sum"] = Math.Round(t.Value, 2) }));
            answer["totalSum"] = total;
            answer["fdNumber"] = fdNumber;
            answer["fiscalMark"] = FiscalMark();
            answer["qrLink"] = string.Format(CultureInfo.InvariantCulture,
                "http://127.0.0.1/ticket?date={0:yyyyMMddTHHmmss}&sum={1}&fd_number={2}&fn_number={3}", DateTime.Now, total, fdNumber, FiscalModuleNumber);
            answer["originFdNumber"] = body["originFdNumber"];
            answer["originFnSerialNumber"] = body["originFnSerialNumber"];
            answer["printMeta"] = printMeta;
            return (200, answer);
        }

        /// <summary>
        /// The shift totals per operation type; returns count against sales.
        /// </summary>
        private JObject ShiftReport(string receiptType)
        {
            var answer = Document(receiptType);
            answer["shiftReportTransactions"] = new JArray(operations.Select(o => new JObject
            {
                ["operationType"] = o.Key,
                ["ticketsAmount"] = (int)o.Value[0],
                ["cashSum"] = o.Value[1],
                ["cashlessSum"] = o.Value[2],
                ["totalSum"] = o.Value[3]
            }));
            decimal Sum(int index) => operations.Sum(o => o.Key == "INCOME_RETURN" ? -o.Value[index] : o.Value[index]);
            answer["totalCashSum"] = Sum(1);
            answer["totalCashlessSum"] = Sum(2);
            answer["totalSum"] = Sum(3);
            answer["depositTotal"] = depositTotal;
            answer["withdrawalTotal"] = withdrawTotal;
            answer["cashTotal"] = drawer;
            return answer;
        }

        /// <summary>
        /// The fields every fiscal document carries.
        /// </summary>
        private JObject Document(string receiptType)
        {
            return new JObject
            {
                ["receiptType"] = receiptType,
                ["receiptName"] = receiptType.Replace('_', ' '),
                ["date"] = DateTime.Now,
                ["cashier"] = login,
                ["customerTin"] = "00000000000000",
                ["locationOriginalAddress"] = "127.0.0.1",
                ["shiftNumber"] = shiftNumber,
                ["taxSystemName"] = "GENERAL",
                ["cashRegisterVersion"] = "stand-in",
                ["registrationNumber"] = registrationNumber,
                ["fmNumber"] = FiscalModuleNumber
            };
        }

        private string FiscalMark()
        {
            return (fdNumber * 7919L + 1000003L).ToString("D10", CultureInfo.InvariantCulture);
        }

        private static (int, JToken) Error(HttpStatusCode status, int code, string message)
        {
            return ((int)status, new JObject { ["errorCode"] = code, ["message"] = message });
        }
    }
}
