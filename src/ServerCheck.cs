/*
 * Asks a server once for version and status values and publishes them through static fields. The
 * reply is comma-separated: a timestamp, a server version, an update flag, a build version, an
 * integer stored in PlayerPrefs as "dds", and an address string. Other code reads UPDATED to learn
 * that a reply was parsed. On a request error or an empty reply, the check waits 120 seconds and
 * starts again. MANVER is loaded from the save at startup.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class ServerCheck : MonoBehaviour {

	public string url = "http://www.promo-server.example/app/check.php?a=survival2";
	public static double TS;
	public static bool UPDATED;
	public static float SERVERVER;
	public static float SERVERBUILDVER;
	public static bool NEEDUPDATE;
	public static float MANVER;
	/// <summary>
	/// One WaitForSeconds instance is shared by every retry.
	/// </summary>
	WaitForSeconds retry = new WaitForSeconds(120);
	public static string MYIP = string.Empty;
	private void Awake()
	{
		UPDATED = false;
		// TS keeps this value until a reply is parsed.
		TS = 1072574834;

		StartCoroutine(Check());
		if(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=MANVER"))
		{
			MANVER = ES2.Load<float>(Definitions.m_CharacterSavePath + "&tag=MANVER");	
		}
	}
	IEnumerator Check()
		
	{
		WWW hs_get = new WWW(url);
		yield return hs_get;
		
		if (hs_get.error != null)
		{
			yield return retry;
			StartCoroutine(Check());
		}
		else if(hs_get.text.Length > 0 && hs_get.text != string.Empty)
		{
			//if the script on the www worked and gave us what we wanted
			
			//split the text we got into array called rows by , mark
			string[] rows = hs_get.text.Split(',');
			
			
			// Fields are parsed in order with no checks. An exception ends the coroutine with no
			// retry, and the later fields and UPDATED stay unset.
			TS = int.Parse(rows[0]);
			
			SERVERVER = float.Parse(rows[1], CultureInfo.InvariantCulture);

			NEEDUPDATE = (int.Parse(rows[2]) == 1);

			SERVERBUILDVER = float.Parse(rows[3], CultureInfo.InvariantCulture);
			UPDATED = true;
			PlayerPrefs.SetInt("dds", int.Parse(rows[4]));
			if(NEEDUPDATE)
			{
				// The build version is only saved here. MANVER picks it up on the next Awake.
				ES2.Save(	SERVERBUILDVER, Definitions.m_CharacterSavePath + "&tag=MANVER");	
			}
			MYIP = rows[5];
		}
		else
		{
			yield return retry;
			StartCoroutine(Check());
		}
	}


}
