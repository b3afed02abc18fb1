/*
 * Takes an in-game screenshot behind a white flash. ScreenIt plays a sound and starts the flash,
 * which fades in over 0.25 seconds and out over 0.35 seconds. FinishFlash then starts the capture
 * if render textures are supported. The capture sends the main camera and its child cameras into a
 * screen-sized RenderTexture, reads it back, scales it to 400 pixels wide, and encodes it as PNG.
 * It writes the PNG to screenshot.png under the persistent data path and shows the image on the
 * game-over screen. ImagePath and ImageData return null until the first capture finishes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using DG.Tweening;
public class TakeScreenShot : MonoBehaviour {
	private byte[] imageData;
	[SerializeField] private GameObject screenshotAdds;
	private RenderTexture texture;
	private string savedPath;
	int width;
	int height;
	void Start () 
	{

		
		texture = new RenderTexture(Screen.width, Screen.height, 24);
		width = 400;
		// The height keeps the screen aspect. For example, 1920 by 1080 gives 400 times 0.5625,
		// which is 225.
		height = Mathf.RoundToInt(width * (Screen.height / (float)Screen.width));
	}

	public void RemoveScreenshotAdds()
	{
	}

	void ShowScreenshotAddons()
	{
	}
	public void ScreenIt()
	{
		ShowScreenshotAddons();
		Flash();
		GameController.instance.sound.PlaySfx(Sfx.camera);
	}

	void Flash()
	{

		// Alpha is set to zero before activation so the flash fades in rather than popping.
		GameController.instance.hud.flash.DOFade(0, 0);
		GameController.instance.hud.flash.gameObject.SetActive(true);
		GameController.instance.hud.flash.DOFade(1, 0.25f).OnComplete(FadeFlash);
	
	}
	void FadeFlash()
	{

		GameController.instance.hud.flash.DOFade(0, 0.35f).OnComplete(FinishFlash);
	}
	void FinishFlash()
	{
		GameController.instance.hud.flash.gameObject.SetActive(false);
		if(SystemInfo.supportsRenderTextures)
		{
			StartCoroutine(SaveScreenShot());
		}
	}
	
	public string ImagePath
	{
		get 
		{ 
			return savedPath;
		}
	}
	
	public byte[] ImageData
	{
		get 
		{ 
			return imageData;
		}
	}

	IEnumerator SaveScreenShot()
	{
		
		yield return new WaitForEndOfFrame();
		Camera.main.targetTexture = texture;
		foreach(Camera cam in Camera.main.GetComponentsInChildren<Camera>())
		{
			cam.targetTexture = texture;
		}
		// The cameras render into the texture for 0.2 seconds before they are pointed back at the
		// screen.
		yield return new WaitForSeconds(0.2f);
		Camera.main.targetTexture = null;
		foreach(Camera cam in Camera.main.GetComponentsInChildren<Camera>())
		{
			cam.targetTexture = null;
		}
		Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
		
		// ReadPixels copies from the active RenderTexture, so it must be set just before the read.
		RenderTexture.active = texture;
		
		screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTexture.Apply();
		Texture2D resized = ScaleTexture(screenTexture, width, height);
		// The full-size copy is freed once it has been scaled. The smaller texture is kept for the
		// sprite.
		Destroy(screenTexture);
		imageData = resized.EncodeToPNG();
		RenderTexture.active = null;
		
		texture.DiscardContents();
		
		savedPath = Path.Combine(Application.persistentDataPath, "screenshot.png");
		File.WriteAllBytes(savedPath, imageData);
		// The sprite is centred with 100 pixels per unit.
		GameController.instance.hud.gameover.screenshotImage.sprite = Sprite.Create(resized, new Rect(0, 0, resized.width, resized.height), new Vector2(0.5f,0.5f), 100);
		RemoveScreenshotAdds();
	}
	
	Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) {
		Texture2D result=new Texture2D(targetWidth,targetHeight,source.format,true);
		// GetPixels only provides an array sized targetWidth times targetHeight, which is
		// overwritten below.
		Color[] rpixels=result.GetPixels(0); 
		// This simplifies to 1 divided by the target size, one target pixel's step in normalised
		// coordinates.
		float incX=(1f/source.width)*((float)source.width/targetWidth);
		float incY=(1f/source.height)*((float)source.height/targetHeight); 
		for(int px=0; px<rpixels.Length; px++) 
			rpixels[px] = source.GetPixelBilinear( incX*((float)px%targetWidth), incY*Mathf.Floor(px/targetWidth) );
		result.SetPixels(rpixels,0); 
		result.Apply();
		return result; 
	} 
	
}
