/*
 * Initialises Unity IAP with this object as the store listener; the store then calls OnInitialized
 * or OnInitializeFailed, and ready turns true only on success.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class game_iap : MonoBehaviour, IStoreListener
{
	public bool ready = false;

	private bool initializing = false;
	private IStoreController controller = null;

	/// <summary>
	/// Initialises the store once.
	/// </summary>
	public void InitializePurchasing()
	{
		// initializing stays true after a failure too, so a later call does not start the store
		// again.
		if(initializing)
		{
			return;
		}

		initializing = true;

		UnityPurchasing.Initialize(this, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()));
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;

		ready = true;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("InitializePurchasing failed: " + error);
	}
}
