// Stand-in for Unity IAP's purchasing module, configuration builder, store configurations and
// extensions (the real Unity IAP cannot run here). The module reports the Google Play store; the
// store-specific configurations and extensions accept their calls and do nothing else.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }

        /// <summary>The game ships for Android, whose store is Google Play.</summary>
        public AppStore appStore => AppStore.GooglePlay;
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IAmazonConfiguration : IStoreConfiguration
    {
        void WriteSandboxJSON(HashSet<ProductDefinition> products);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
    }

    public class ConfigurationBuilder
    {
        private readonly StoreConfiguration _configuration = new StoreConfiguration();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            Module = module;
        }

        public IPurchasingModule Module { get; }
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Only the first module is kept and any further modules are ignored here, whereas
            // Unity IAP's builder takes all of them.
            return new ConfigurationBuilder(first);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (_configuration is T configuration) return configuration;
            throw new ArgumentException($"Unknown store configuration {typeof(T).Name}");
        }

        private sealed class StoreConfiguration : IGooglePlayConfiguration, IAmazonConfiguration
        {
            public void SetPublicKey(string key)
            {
            }

            public void WriteSandboxJSON(HashSet<ProductDefinition> products)
            {
            }
        }
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    internal sealed class StandInExtensions : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T extension) return extension;
            throw new ArgumentException($"Unknown store extension {typeof(T).Name}");
        }

        public Dictionary<string, string> GetIntroductoryPriceDictionary()
        {
            return new Dictionary<string, string>();
        }
    }
}
