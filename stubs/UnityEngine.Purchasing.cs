// Stand-in for Unity IAP (billing): the store initialises with nothing bought, so the user is unpaid.
namespace UnityEngine.Purchasing
{
	public interface IStoreController
	{
	}

	public interface IExtensionProvider
	{
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}
	}

	public static class UnityPurchasing
	{
		private class store : IStoreController, IExtensionProvider
		{
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store empty_store = new store();

			// The builder's products are ignored and OnInitialized is called at once with an empty
			// store; Unity IAP calls back later.
			listener.OnInitialized(empty_store, empty_store);
		}
	}
}
