/*
 * A shop entry for one in-app product. Start hides the buy controls and shows a connecting text
 * until SetProductData fills the amount and price labels and reveals the button. BuyButtonClick
 * sends the purchase to the Google billing plugin, and the result comes back through static events
 * hooked in OnEnable. On success the block credits coins or turns on double points, saves the
 * change remotely and then asks for the product to be consumed. Enter and Exit slide the block in
 * and out using its two position tweens.
 */
using UnityEngine;
using System.Collections;
using System;

public class PurchaseBlock : MonoBehaviour 
{
	private TweenPosition enterTweeenPosition;
	private TweenPosition exitTweeenPosition;
	/// <summary>
	/// Null until SetProductData receives a product; the purchase and consume handlers compare
	/// incoming product ids against it.
	/// </summary>
	private Product product;
	/// <summary>
	/// The billing events are static, so every enabled block hears them. This flag is set by
	/// BuyButtonClick, and purchaseFailedEvent logs a failure only in the block whose button
	/// started the purchase.
	/// </summary>
	private bool purchasing;
	
	public UIButton BuyButton;
	public UILabel AmmountLabel1;
	public UILabel AmmountLabel2;
	public UILabel PriceLabel;
	public UILabel ConnectingLabel;
	public GameObject PurchasedSprite;
	/// <summary>
	/// On a coin purchase its from and to are set to 1 and 0; SuccessBuyEnd sets both back to 1 two
	/// seconds later.
	/// </summary>
	public TweenAlpha GameMonewTweenAlpha;
	public GameObject Loader, Question;
	
	void Start()
	{
		// The first TweenPosition on the object is used for entering and the second for exiting,
		// so the component order on the object decides which is which; at least two are needed.
		TweenPosition[] tweens = GetComponents<TweenPosition>();
		enterTweeenPosition = tweens[0];
		exitTweeenPosition = tweens[1];
		
		BuyButton.gameObject.SetActive(false);
		PriceLabel.gameObject.SetActive(false);
		AmmountLabel1.gameObject.SetActive(false);
		AmmountLabel2.gameObject.SetActive(false);
		
		// Only blocks that have a PurchasedSprite check DoublePoints: if it is already owned the
		// question mark is hidden and the sprite stays, otherwise the sprite is hidden until a
		// purchase.
		if(PurchasedSprite && Singleton<Improvements>.Instance.DoublePoints)
		{
			Question.SetActive(false);
		}
		else if(PurchasedSprite && !Singleton<Improvements>.Instance.DoublePoints)
		{
			PurchasedSprite.SetActive(false);
		}
		
		
		// Shown until SetProductData arrives with a product.
		ConnectingLabel.text = Singleton<Strings>.Instance.StringsResources["connecting"];
		ConnectingLabel.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
	}
	
	/// <summary>
	/// The exit tween is disabled first so the two tweens do not both move the block, and Reset
	/// comes before Play so each call replays the enter tween from its start.
	/// </summary>
	public void Enter()
	{
		exitTweeenPosition.enabled = false;
		enterTweeenPosition.Reset();
		enterTweeenPosition.enabled = true;
		enterTweeenPosition.Play();
	}
	
	public void Exit()
	{
		enterTweeenPosition.enabled = false;
		exitTweeenPosition.Reset();
		exitTweeenPosition.enabled = true;
		exitTweeenPosition.Play();
	}
	
	public void SetProductData(Product _product)
	{
		// With a null product the block keeps its connecting text and loader.
		if(_product == null)
			return;
		
		ConnectingLabel.gameObject.SetActive(false);
		Loader.SetActive(false);
		Question.SetActive(false);
		AmmountLabel1.gameObject.SetActive(true);
		AmmountLabel2.gameObject.SetActive(true);
		
		// A block with a PurchasedSprite reveals the button and price only while DoublePoints is
		// false, so once it is owned they stay hidden; a block without the sprite always shows
		// them.
		if(PurchasedSprite)
		{
			if(Singleton<Improvements>.Instance.DoublePoints == false)
			{	
				BuyButton.gameObject.SetActive(true);
				PurchasedSprite.SetActive(false);
				PriceLabel.gameObject.SetActive(true);
			}
		}
		else
		{
			BuyButton.gameObject.SetActive(true);
			PriceLabel.gameObject.SetActive(true);
		}
		
		product = _product;
		Vector3 amountTextScale = new Vector3(0.8f, 0.8f, 1f);
		
		// For non-premium products only the first label text containing [amount] gets the number,
		// and Amount1 is checked first. For example, "Get [amount] coins" with Ammount 500 becomes
		// "Get 500 coins".
		if(_product.Id != ConstValues.Premium)
		{
			string textAmount1 = Singleton<Strings>.Instance.StringsResources["Amount1"];
			string textAmount2 = Singleton<Strings>.Instance.StringsResources["Amount2"];
			
			if(textAmount1.Contains("[amount]"))
			{
				textAmount1 = textAmount1.Replace("[amount]", product.Ammount.ToString());
			}
			else if(textAmount2.Contains("[amount]"))
			{
					textAmount2 = textAmount2.Replace("[amount]", product.Ammount.ToString());
			}
			
			AmmountLabel1.text = textAmount1;
			AmmountLabel2.text = textAmount2;
		}
		else
		{
			AmmountLabel1.text = Singleton<Strings>.Instance.StringsResources["Premium1"];
			AmmountLabel2.text = Singleton<Strings>.Instance.StringsResources["Premium2"];
		}
		
		AmmountLabel1.transform.localScale = amountTextScale;
		AmmountLabel2.transform.localScale = amountTextScale;
		
		// A price of 10 characters is squeezed horizontally to 0.65, while an 8-character price
		// keeps a uniform 0.9.
		PriceLabel.text = product.Price.Trim();
		if(PriceLabel.text.Length < 9) //Not best practice, we take the string length to scale the label in 2D
			PriceLabel.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		else
			PriceLabel.transform.localScale = new Vector3(0.65f, 0.9f, 1f);
	}
	
	/// <summary>
	/// The handlers stay subscribed only while the block is enabled.
	/// </summary>
	void OnEnable()
	{
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	void OnDisable()
	{
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent; 
		
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent; 
	}
	
	/// <summary>
	/// Repeats the removals from OnDisable; removing a handler that is not attached leaves an event
	/// unchanged.
	/// </summary>
	void OnDestroy()
	{
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent; 
		
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent; 
	}
	
	/// <summary>
	/// Marks this block as the one awaiting a result, then starts the purchase for the product set
	/// by the last SetProductData call.
	/// </summary>
	public void BuyButtonClick()
	{
		purchasing = true;
		Singleton<AudioManager>.Instance.PlaySound(AudioKey.ButtonClick, 50.0f);
		GoogleIAB.purchaseProduct(product.Id);
	}
	
	#region Google IAB Methods
			
	void purchaseFailedEvent(string error)
	{
		if(!purchasing)
			return;
		
		purchasing = false;
		
		Debug.Log(string.Format("Error en pago: {0}", error));
		Singleton<Flurry>.Instance.AddPurchaseGoldErrorEvent(product.Name, product.Price, error);
	}
	
	/// <summary>
	/// purchasing is cleared before the id check, so a success for any product ends this block's
	/// wait. Only the block whose product id matches goes on to grant the reward.
	/// </summary>
	void purchaseSucceededEvent(GooglePurchase purchase)
	{		
		purchasing = false;
		
		if(product == null || purchase.productId != product.Id)//No es el producto que pusimos para comprar
			return;
		
		//Se realizo el pago	
		Debug.Log("**** Pago realizado");
		
		// The premium id turns on double points; any other product id credits coins.
		if(product.Id != ConstValues.Premium)
		{
			SetMoneySucess();
		}
		else
		{
			SetPremiumSucess();
		}
		
		// The reward is applied and saved first. The purchase is then recorded remotely and logged
		// to analytics, and only after that is the product consumed so it can be bought again.
		Singleton<WebManager>.Instance.SaveUserData();
		Singleton<WebManager>.Instance.SavePurchase(purchase, product.Price);
		Singleton<Flurry>.Instance.AddPurchaseGoldSucessEvent(product.Name, product.Price);
		
		GoogleIAB.consumeProduct(purchase.productId);
	}
	
	/// <summary>
	/// Persists DoublePoints and swaps the buy button and price for the purchased sprite; it needs
	/// this block to have a PurchasedSprite.
	/// </summary>
	void SetPremiumSucess()
	{
		Singleton<Improvements>.Instance.DoublePoints = true;
		Singleton<Improvements>.Instance.SaveImprovements();
		
		BuyButton.gameObject.SetActive(false);
		PriceLabel.gameObject.SetActive(false);
		PurchasedSprite.SetActive(true);
	}
	
	void SetMoneySucess()
	{
		// Credits product.Ammount, so a 500-coin product adds 500 to the saved money.
		Singleton<GameState>.Instance.AddMoney(product.Ammount);
		Singleton<GameState>.Instance.SaveMoney();
		
		GameMonewTweenAlpha.from = 1f;
		GameMonewTweenAlpha.to = 0f;
		StartCoroutine(SuccessBuyEnd());	
	}
		
	/// <summary>
	/// Only logs the result; the reward was already granted in purchaseSucceededEvent.
	/// </summary>
	void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		if(product == null || purchase.productId != product.Id)//No es el producto que pusimos para comprar
			return;
		
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
	}
		
	/// <summary>
	/// This handler does not filter by product id, so every enabled block reports each consume
	/// failure; a block without a product reports a placeholder name.
	/// </summary>
	void consumePurchaseFailedEvent(string error)
	{
		Singleton<Flurry>.Instance.AddConsumeProductErrorEvent(product != null ? product.Name : "Product is null", error);
		Debug.Log("consumePurchaseFailedEvent: " + error);
	}
	#endregion
	
	IEnumerator SuccessBuyEnd()
	{
		yield return new WaitForSeconds(2f);
		GameMonewTweenAlpha.from = 1f;
		GameMonewTweenAlpha.to = 1f;
	}
}
