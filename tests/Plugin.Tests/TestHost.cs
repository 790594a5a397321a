/*
 * Starts a FiscalServer on a free loopback port, builds the plug-in's service container and a
 * CashRegisterFactory over it, fills the factory's default settings so the device points at that
 * server, then creates one device from them. The server always expects pin "1234", login "cashier"
 * and password "secret", while the device takes its pin and password from the constructor, so a
 * test can pass other values to make them disagree. Dispose stops the device, then disposes the
 * container and the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;
using FiscalService;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Tests
{
    /// <summary>
    /// Joins the plug-in as the host does behind the licence: its own container, the factory and
    /// one device, against the fiscal service replacement on a free loopback port.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public const string RegistrationNumber = "0000000000001";
        private readonly ServiceProvider container;

        public TestHost(string pin = "1234", string password = "secret")
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped right
            // away so the server can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new FiscalServer(port, RegistrationNumber, "1234", "cashier", "secret");
            Server.Start();
            container = Plugin.RegisterServices();
            Factory = new CashRegisterFactory(container);
            Settings = (CashRegisterSettings)Factory.DefaultDeviceSettings;
            // Both URLs point at the one local server, so telemetry requests also reach the
            // FiscalServer.
            Set("BaseUrl", $"http://127.0.0.1:{port}");
            Set("TelemetryCollectorUrl", $"http://127.0.0.1:{port}");
            Set("RegistrationNumber", RegistrationNumber);
            Set("Pin", pin);
            Set("Login", "cashier");
            Set("Password", password);
            // All settings are filled in before this call, since the device is created from the
            // same settings object.
            Device = Factory.Create(Guid.NewGuid(), Settings);
        }

        public FiscalServer Server { get; }

        public CashRegisterFactory Factory { get; }

        public CashRegisterSettings Settings { get; }

        public ICashRegister Device { get; }

        public IUser Cashier { get; } = new User();

        public IViewManager View { get; } = new ViewManager();

        /// <summary>
        /// Single throws when no setting, or more than one, has this name, and the cast throws if
        /// the match is not a string setting.
        /// </summary>
        public void Set(string name, string value)
        {
            ((DeviceStringSetting)Settings.Settings.Single(s => s.Name == name)).Value = value;
        }

        public void Dispose()
        {
            Device.Stop();
            container.Dispose();
            Server.Dispose();
        }

        private sealed class User : IUser
        {
        }
    }

    /// <summary>
    /// Keeps what the plug-in logs, for the checks on the licence refusal.
    /// </summary>
    internal sealed class RecordingLog : ILog
    {
        public List<string> Lines { get; } = new List<string>();

        public void Info(string message) => Lines.Add(message);

        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));

        public void Warn(string message) => Lines.Add(message);

        public void WarnFormat(string format, params object[] args) => Warn(string.Format(format, args));

        public void Error(string message) => Lines.Add(message);

        /// <summary>
        /// The exception is dropped and only the message is recorded.
        /// </summary>
        public void Error(string message, Exception exception) => Lines.Add(message);
    }
}
