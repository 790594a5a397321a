/*
 * Does the host program's part: loads the plug-in, then, behind the licence, builds the plug-in's
 * own container, creates a device through CashRegisterFactory and runs one host call.
 * Usage: Example BASE_URL COMMAND [ARGS...]
 */
using System;
using System.Globalization;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Example
{
    /// <summary>
    /// The host's part, done once per run.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Exit codes are 2 when fewer than two arguments are given, 1 when Start or the command
        /// throws, and 0 after the result has been printed as indented JSON. Exceptions from
        /// building the container, the settings or the device are not caught here.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                // Only the argument count is checked here. A command that needs values but gets
                // none fails later in Run when it indexes args, and Main reports that failure with
                // exit code 1.
                Console.WriteLine("Usage: Example BASE_URL open-shift|pay-in AMOUNT|pay-out AMOUNT|sale ITEM...|return ORIGIN ITEM...|x-report|z-report|status|cash-data|drawer|info|params");
                return 2;
            }

            // 1. Load the plug-in as a host does; the licence stand-in refuses the registration.
            var pluginType = typeof(Plugin).Assembly.GetTypes()
                .Single(t => typeof(IFrontPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            ((IFrontPlugin)Activator.CreateInstance(pluginType)).Dispose();

            // 2. Behind the licence: the plug-in's own container, factory and device.
            using var container = Plugin.RegisterServices();
            // The factory is given the container from the using declaration above, so anything it
            // creates must not be used after that container is disposed at the end of Main.
            var factory = new CashRegisterFactory(container);
            // The cast requires DefaultDeviceSettings to be a CashRegisterSettings. SetSetting
            // then edits entries of its Settings list in place, and Create and Setup both receive
            // this same object.
            var settings = (CashRegisterSettings)factory.DefaultDeviceSettings;
            // The same base URL is used for both the fiscal API and the telemetry collector, so
            // one local server can answer both.
            SetSetting(settings, "BaseUrl", args[0]);
            SetSetting(settings, "TelemetryCollectorUrl", args[0]);
            // Each value comes from an environment variable, or from a fixed default when the
            // variable is unset. SetSetting throws if no setting or more than one setting has that
            // name, or if the setting is not a string setting.
            SetSetting(settings, "RegistrationNumber", Environment.GetEnvironmentVariable("FISCAL_REGISTRATION_NUMBER") ?? "0000000000001");
            SetSetting(settings, "Pin", Environment.GetEnvironmentVariable("FISCAL_PIN") ?? "1234");
            SetSetting(settings, "Login", Environment.GetEnvironmentVariable("FISCAL_LOGIN") ?? "cashier");
            SetSetting(settings, "Password", Environment.GetEnvironmentVariable("FISCAL_PASSWORD") ?? "secret");
            // A new device id is generated on every run.
            var device = factory.Create(Guid.NewGuid(), settings);
            device.Setup(settings);
            try
            {
                // Start is inside the try, so a failure to start is printed like any other failure
                // and still reaches the Stop call in the finally.
                device.Start();
                // 3. The host call named on the command line.
                Console.WriteLine(JsonConvert.SerializeObject(Run(device, args[1], args.Skip(2).ToArray()), Formatting.Indented));
                return 0;
            }
            catch (Exception ex)
            {
                // Only the exception's type name and message are printed, not its stack trace.
                Console.WriteLine($"{ex.GetType().Name}: {ex.Message}");
                return 1;
            }
            finally
            {
                // Stop runs on success and on failure alike, and it runs before the container from
                // the using declaration is disposed.
                device.Stop();
            }
        }

        /// <summary>
        /// Maps one command word to one device call and returns that call's result for Main to
        /// serialise. Here args holds only the arguments after the command word.
        /// </summary>
        private static object Run(ICashRegister device, string command, string[] args)
        {
            var cashier = new User();
            // For return, args[0] is the origin given to the view manager and is skipped when
            // items are parsed. For example, "return 5 tea:1.50:2" gives origin "5" and one item;
            // every other command passes null.
            var viewManager = new ViewManager(command == "return" ? args[0] : null);
            switch (command)
            {
                case "open-shift":
                    return device.DoOpenSession(new OpenSessionTask(), cashier, viewManager);
                case "pay-in":
                    return device.DoPayIn(new PayInTask { Sum = Amount(args[0]) }, cashier, viewManager);
                case "pay-out":
                    return device.DoPayOut(new PayOutTask { Sum = Amount(args[0]) }, cashier, viewManager);
                case "sale":
                case "return":
                    // The cheque call gets no operation data context and takes its operation
                    // service from PluginContext rather than receiving a cashier.
                    return device.DoCheque(Cheque(command == "return", args.Skip(command == "return" ? 1 : 0)), viewManager, null, PluginContext.Operations);
                case "x-report":
                    return device.DoXReport(new XReportTask(), cashier, viewManager);
                case "z-report":
                    // The Z report is requested without a cafe session.
                    return device.DoZReport(null, new ZReportTask(), cashier, viewManager);
                case "status":
                    // Only the session and cash payment sum fields are requested.
                    return device.GetCashRegisterStatus(new GetCashRegisterStatusTask { StatusFields = { CashRegisterStatusField.Session, CashRegisterStatusField.CashPaymentSum } });
                case "cash-data":
                    return device.GetCashRegisterData();
                case "drawer":
                    device.OpenDrawer(cashier, viewManager);
                    // The drawer state is read right after OpenDrawer returns.
                    return new { DrawerOpened = device.IsDrawerOpened() };
                case "info":
                    return new { DeviceInfo = device.GetDeviceInfo(), QueryInfo = device.GetQueryInfo() };
                case "params":
                    return device.GetCashRegisterDriverParameters();
                default:
                    // An unknown command throws here, and Main turns that into exit code 1.
                    throw new ArgumentException($"Unknown command {command}");
            }
        }

        /// <summary>
        /// Builds a cheque paid in cash from items written as name:price:quantity.
        /// </summary>
        private static ChequeTask Cheque(bool isRefund, System.Collections.Generic.IEnumerable<string> items)
        {
            // Every cheque gets a new order id, and IsRefund is true only for the return command.
            var cheque = new ChequeTask { OrderId = Guid.NewGuid(), IsRefund = isRefund };
            foreach (var item in items)
            {
                // Each item needs at least three colon-separated parts, or indexing throws. Any
                // parts after the third are ignored.
                var parts = item.Split(':');
                var price = Amount(parts[1]);
                var quantity = Amount(parts[2]);
                // Sum is price times quantity with no rounding. For example, "tea:1.50:3" gives
                // 1.50 × 3 = 4.50.
                cheque.Sales.Add(new ChequeSale { Name = parts[0], Price = price, Amount = quantity, Sum = price * quantity });
            }

            // ResultSum adds up the item sums, and the whole of it is paid in cash. With no items
            // it is 0. For example, tea at 4.50 plus a bun at 2 × 0.75 = 1.50 gives 6.00 in cash.
            cheque.ResultSum = cheque.Sales.Sum(s => s.Sum.Value);
            cheque.CashPayment = cheque.ResultSum;
            return cheque;
        }

        /// <summary>
        /// The invariant culture makes the dot the decimal separator whatever the machine's culture
        /// is. Text that is not a number throws FormatException, which Main reports with exit code
        /// 1.
        /// </summary>
        private static decimal Amount(string text)
        {
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The setting is found by its exact, case-sensitive name.
        /// </summary>
        private static void SetSetting(CashRegisterSettings settings, string name, string value)
        {
            ((DeviceStringSetting)settings.Settings.Single(s => s.Name == name)).Value = value;
        }

        /// <summary>
        /// The cashier the host passes.
        /// </summary>
        private sealed class User : Brarovo.Front.Api.Data.Security.IUser
        {
        }
    }
}
