/*
 * Decides whether to show a timed gem deal and for how many hours. The end time of the first
 * window is kept in PlayerPrefs under "promosale" and is set three days ahead on the first call.
 * While that window is open, only the "gg_promo" product is shown. After it closes, other products
 * are offered through ShowHoliday, but only to buyers, each with its own seven-day window. Hide
 * closes the windows by writing the current time, and Buy purchases the product id stored when the
 * deal was shown.
 */
using UnityEngine;
using TMPro;

public class SalePromo : MonoBehaviour {
	private string productId;
	public TextMeshProUGUI text;
	private double endTime;
	private double hourLeft;
	private void Awake()
	{
		gameObject.SetActive(false);
	}
	public void Init(int gems, string price, string productId)
	{
		endTime = PlayerPrefs.GetFloat("promosale", 0);
		if(endTime == 0)
		{

			endTime = Helpers.ConvertToUnixTimestamp(	System.DateTime.UtcNow.AddDays(3));
			PlayerPrefs.SetFloat("promosale", (float)endTime);
			// On the very first call the timer is started, and every product other than gg_promo
			// stops here.
			if(productId!="gg_promo")
			{
				return;
			}
		}


		// hourLeft holds seconds at this point and is converted to hours below.
		hourLeft = (endTime - Helpers.GetTimeStamp());
		
		if(hourLeft < 0)
		{
			if(GameController.instance.goods.Purchased() && productId != "gg_promo")
			{
				ShowHoliday(gems, price, productId);
			}
			return;
		}
		else
		{
			if(productId!="gg_promo")
			{
				return;
			}
		}

		// Worked example: 9000 seconds becomes 2.5 hours, which floors to 2.
		hourLeft = Mathf.Floor((float)(hourLeft / (3600)));


		this.productId = productId;
		text.text = GameController.instance.lang.Translate(Definitions.kDealIap).Replace("%s", price).Replace("%t", hourLeft.ToString()).Replace("%c", Definitions.GemPrice(gems));		
		gameObject.SetActive(true);
	}

	private void ShowHoliday(int gems, string price, string productId)
	{
		endTime = PlayerPrefs.GetFloat(productId, 0);
		if(endTime == 0)
		{
			endTime = Helpers.ConvertToUnixTimestamp(	System.DateTime.UtcNow.AddDays(7));
			PlayerPrefs.SetFloat(productId, (float)endTime);
		}
		hourLeft = (endTime - Helpers.GetTimeStamp());
		hourLeft = Mathf.Floor((float)(hourLeft / (3600)));
		if(hourLeft<0)
		{
			return;
		}
		// The deal shows only in the last two days of its window. For example, 100 hours left is
		// hidden and 40 hours left is shown.
		if(hourLeft > 48)
		{
			return;
		}

		this.productId = productId;
		text.text = GameController.instance.lang.Translate(Definitions.kDealIap).Replace("%s", price).Replace("%t", hourLeft.ToString()).Replace("%c", Definitions.GemPrice(gems));		
		gameObject.SetActive(true);
	}
	public void Hide()
	{
		gameObject.SetActive(false);
		// Writing the current time as the end time makes later Init calls find the window already
		// elapsed.
		PlayerPrefs.SetFloat("promosale", (float)Helpers.GetTimeStamp());
		// A default of -1 means no key exists for this product, so only a product that was given
		// its own window gets closed.
		if(PlayerPrefs.GetFloat(productId, -1) != -1)
		{
			PlayerPrefs.SetFloat(productId, (float)Helpers.GetTimeStamp());
		}
	}

	public void Buy()
	{
		// productId is set only when a deal was shown.
		GameController.instance.pppp.BuyProductID(productId);

	}
}
