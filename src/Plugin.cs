/*
 * Builds the plugin's dependency injection container, hands it to a cash register factory and
 * registers that factory with the host, logging the outcome. The container and the registration
 * handle are pushed onto a stack so Dispose releases them in reverse order, the registration
 * before the container. A license restriction or registration failure is logged as a warning and
 * leaves the factory unregistered, while the container stays on the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Handlers;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services.Telemetry;
using HttpClient = System.Net.Http.HttpClient;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
	[PluginLicenseModuleId(21109801)]
	sealed class Plugin : IFrontPlugin
	{
		// Perform cleanup of plugin’s resources, marked as “disposable”. All such resources
		// must be added to this collection for automatic disposing.
		private readonly Stack<IDisposable> disposables = new Stack<IDisposable>();

		public Plugin()
		{
			PluginContext.Log.Info($"Registering {PluginResources.PluginName} plugin...");

			var ioc = RegisterServices();

			// Pushed before registration so Dispose still releases the container when registration
			// fails and the constructor returns early.
			disposables.Push(ioc);
			var cashRegisterFactory = new CashRegisterFactory(ioc);
			try
			{
				disposables.Push(PluginContext.Operations.RegisterCashRegisterFactory(cashRegisterFactory));
			}
			catch (LicenseRestrictionException ex)
			{
				PluginContext.Log.Warn(ex.Message);
				return;
			}
			catch (PaymentSystemRegistrationException ex)
			{
				PluginContext.Log.Warn($"{PluginResources.PluginName} plugin registration error, " +
					$"code={cashRegisterFactory.FactoryCode}, description={cashRegisterFactory.Description}, reason: {ex.Message}");
				return;
			}

			PluginContext.Log.Info($"{PluginResources.PluginName} plugin: " +
								   $"code={cashRegisterFactory.FactoryCode}, " +
								   $"description='{cashRegisterFactory.Description}' was successfully registered on server.");
		}

		// Release all resources and unsubscribe from events
		public void Dispose()
		{
			while (disposables.Count != 0)
			{
				disposables.Pop().Dispose();
			}
		}

		internal static ServiceProvider RegisterServices()
		{
			var services = new ServiceCollection();

			// Plugin context:
			services.AddSingleton(PluginContext.Log);

			// HTTP client:
		    services.AddSingleton<HttpClientFactory>();
		    // Shared serializer settings that leave null-valued properties out of serialized JSON.
		    services.AddSingleton(_ => new JsonSerializerSettings
		    {
		        NullValueHandling = NullValueHandling.Ignore
		    });

		    // One RuntimeState instance is shared by every service that resolves it; the transient
		    // registrations below give each resolving service its own new instance instead.
		    services.AddSingleton<RuntimeState>();
		    services.AddSingleton<IApiClient, ApiClient>();
		    services.AddSingleton<TaxRateProvider>();
			services.AddTransient<VerifyPinHandler>();
		    services.AddTransient<AuthHandler>();

			// One HttpClient for the whole plugin, whose handler chain wraps the platform handler
			// in GzipCompressingHandler; because the container created it through this factory,
			// disposing the provider disposes it.
			services.AddSingleton(provider => new HttpClient(new GzipCompressingHandler(new System.Net.Http.HttpClientHandler())));
			
			services.AddSingleton<IPluginContext, PluginContextAdapter>();

			services.AddSingleton<ITelemetryInfrastructureFactory, OtlpTelemetryInfrastructureFactory>();

			services.AddSingleton<TelemetryCollectorFactory>();
			services.AddTransient<ITelemetryCollector, TelemetryCollector>();

			services.AddTransient<ITelemetryService, TelemetryService>();
			services.AddTransient<IFiscalReceiptMarkupBuilder, FiscalReceiptMarkupBuilder>();
			services.AddTransient<IReceiptPrintingService, ReceiptPrintingService>();

            return services.BuildServiceProvider();
		}
	}
}
