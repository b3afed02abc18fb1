/*
 * Shows a cross-promotion banner whose picture, link and id come from a remote text reply. Awake
 * appends a platform suffix to the query address and starts LoadPromo, which reads a
 * comma-separated reply and takes a promo id, a store link and an image address from its first
 * three fields. LoadPromo then starts LoadImg, which downloads the picture and puts the same
 * sprite into both Image slots. GoPromo logs a click tagged with the promo id and opens the link
 * for the running platform. If the request fails or the reply is short, the default fields stay in
 * use.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;



public class Promo : MonoBehaviour {
	[SerializeField] private Image image;
	[SerializeField] private Image menuImage;
	private string promoimageurl;
	public string url = "http://www.promo-server.example/app/promo.php?a=pixelsurvival2";
	private string promourl = "market://details?id=com.example.civilization2048";
	private string iospromourl = "https://itunes.apple.com/app/rebuild-civilization-2048/id1078271757?mt=8";

	private string promoid = "0";
	private void Awake()
	{
		// Android keeps the base address unchanged, and so does the macOS editor, because it
		// matches none of the branches below.
		if (Application.platform == RuntimePlatform.Android)
		{

		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url += "ios";
		}
		else if (Application.platform != RuntimePlatform.OSXEditor)
		{
			url += "win";
		}
		
		StartCoroutine(LoadPromo());
	}

	private IEnumerator LoadPromo()
	{
		WWW hs_get = new WWW(url);
		yield return hs_get;

		if (hs_get.error != null)
		{
		}
		else if(hs_get.text.Length > 0)
		{
			//if the script on the www worked and gave us what we wanted

			//split the text we got into array called rows by , mark
			string[] rows = hs_get.text.Split(',');
			// A reply with fewer than three fields leaves the id, the links and the image at their
			// defaults.
			if (rows.Length < 3)
				yield break;


			promoid = rows [0];



			// The second field replaces only the link whose check it passes, so a reply carrying
			// an iTunes link leaves the Android link at its default.
			if (rows [1].Contains ("talvoria")) {
				promourl = rows [1];
			}
			if (rows [1].Contains ("itunes")) {
				
				iospromourl = rows [1];
			}
			promoimageurl = rows [2];
			// LoadImg reads promoimageurl, so it is started only after that field is set.
			StartCoroutine("LoadImg");

		}
		else
		{
			yield return null;
		}
	}
	private IEnumerator LoadImg()
	{
		// This starting size is only a placeholder, because LoadImageIntoTexture resizes the
		// texture to the downloaded image.
		Texture2D texture = new Texture2D((int)image.GetComponent<RectTransform>().rect.width, (int)image.GetComponent<RectTransform>().rect.height);		


		WWW www = new WWW(promoimageurl);
		yield return www;
		www.LoadImageIntoTexture(texture);
		// A default Vector2 puts the pivot at the bottom-left corner.
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
		//show image
		image.sprite = sprite;
		menuImage.sprite = sprite;
	}

	public void GoPromo()
	{
		// The event name ends in "0" until a reply has been parsed.
		MyAnalytics.LogClick("GameoverPromo_" + promoid, "Click");
		GameController.instance.sound.PlayClick();
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(promourl);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL(iospromourl);

		}
		else
		{
			Application.OpenURL("ms-windows-store://pdp/?ProductId=9nblggh2k048");

		}
	}
}
