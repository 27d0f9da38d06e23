/*
 * Shop service that reports in-app purchases to the game server. On startup it waits until
 * AdService and RealMoneyStore exist. A purchase handler builds a LogPurchase record from the
 * transaction and the current login, client version and stage, then posts it. The nested classes
 * are the posted record shapes.
 */
using UnityEngine;

/// <summary>
/// Shop server. Logs IAP use.
/// </summary>
public class ShopServer : ServiceSingleton<ShopServer>
{
	public class LogPurchase
	{
		public string ShopItemName;

		public string ProductId;

		public string PlayerId;

		public string TransactionId;

		public string ShopName;

		public string CurrentLevelName;

		public string ClientVersion;
	}

	public class LogOfferwall
	{
		public string OfferId;

		public string PlayerId;

		public string GoldAwarded;

		public string ShopName;

		public string CurrentLevelName;

		public string ClientVersion;
	}

	protected override void InitializeService()
	{
		StartCoroutine(StartUp());
	}

	public System.Collections.IEnumerator StartUp()
	{
		// Waits in two stages: first until AdService has an instance, then frame by frame until
		// RealMoneyStore does.
		while (!AdService.HasInstance())
			yield return WaitForSeconds(0.2f);

		while (!RealMoneyStore.HasInstance())
			yield return null;
	}

	/// <summary>
	/// A null transaction is logged and skipped. Otherwise the record combines store data with the
	/// current player id, stage name and client version.
	/// </summary>
	private void InstanceOnProductPurchaseSuccessful(Transaction transaction)
	{
		if (transaction == null)
		{
			Log.ErrorNullRef("GameServer", "transaction", this);
			return;
		}

		var request = new LogPurchase
		{
			ShopItemName = transaction.ShopItemName,
			PlayerId = LoginSettings.PlayerId,
			ShopName = transaction.ShopName,
			TransactionId = transaction.Identifier,
			ProductId = transaction.ProductIdentifier,
			CurrentLevelName = GameProgress.CurrentStageName,
			ClientVersion = Brimedor.ClientVersion.CurrentString
		};

		RestTools.Post<object>("LogPurchase", request, PurchaseLogged);
	}

	private void InstanceOnOfferwallSuccessful(OfferwallTransaction offerwallTransaction)
	{
		if (offerwallTransaction.GoldAwarded == null)
		{
			Log.ErrorNullRef("GameServer", "transaction", this);
			return;
		}
	}

	void PurchaseLogged(string err, object obj)
	{

	}

	void OfferwallLogged()
	{

	}
}
