using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Resources;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    [PluginLicenseModuleId(21005108)]
    sealed class Plugin : IFrontPlugin
    {
        /// <summary>
        /// A stack so Dispose releases in reverse order: the factory registration first, then the
        /// service provider it uses.
        /// </summary>
        private readonly Stack<IDisposable> disposables = [];

        public Plugin()
        {
            PluginContext.Log.Info($"Registering {PluginResources.PluginName} plugin...");

            var serviceProvider = RegisterServices();
            // Pushed before registering, so the provider is still disposed when registration fails
            // and the constructor returns early.
            disposables.Push(serviceProvider);

            var cashRegisterFactory = new CashRegisterFactory(serviceProvider);
            try
            {
                disposables.Push(PluginContext.Operations.RegisterCashRegisterFactory(cashRegisterFactory));
            }
            catch (LicenseRestrictionException ex)
            {
                // License and registration failures are logged, not rethrown; the plugin stays
                // loaded with no factory registered.
                PluginContext.Log.Warn(ex.Message);
                return;
            }
            catch (PaymentSystemRegistrationException ex)
            {
                PluginContext.Log.Warn($"{PluginResources.PluginName} plugin registration error, code={cashRegisterFactory.FactoryCode}, description={cashRegisterFactory.Description}, reason: {ex.Message}");
                return;
            }

            PluginContext.Log.Info($"{PluginResources.PluginName} plugin: code={cashRegisterFactory.FactoryCode}, description='{cashRegisterFactory.Description}' was successfully registered on server.");
        }

        public void Dispose()
        {
            while (disposables.Count != 0)
            {
                disposables.Pop().Dispose();
            }
        }

        private ServiceProvider RegisterServices()
        {
            var serviceCollection = new ServiceCollection();

            // The host log instance is shared by every service resolved from this provider.
            serviceCollection.AddSingleton<ILog>(PluginContext.Log);

            serviceCollection.AddSingleton<HttpClientFactory>();
            serviceCollection.AddSingleton<IApiClient, ApiClient>();

            serviceCollection.AddSingleton<RuntimeState>();

            return serviceCollection.BuildServiceProvider();
        }
    }
}
