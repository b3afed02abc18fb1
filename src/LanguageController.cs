/*
 * Swaps every TextMeshPro label between five languages by using each label's startup text as a
 * lookup key for the localization manager. Awake captures the labels and picks a language (the
 * saved choice, else one matched to the device language), Start fills the labels, and
 * SwitchLanguage steps to the next language and refills them. The choice persists in PlayerPrefs
 * under "current_lang".
 */
using UnityEngine;
using SmartLocalization;
using TMPro;
using UnityEngine.UI;

public class LanguageController : MonoBehaviour {

    
    TextMeshProUGUI[] textElements;
    string[] languages = new string[] { "en", "zh-CHT", "zh-CHS", "es", "pt" };
	private string language = "en";

    private LanguageManager lang;

    private int currentLang;

    string[] keyArray;
    TMP_FontAsset englishFont;
    TMP_FontAsset currentFont;

    private void Awake(){
        FindAllTMP();
        // -1 means nothing is saved yet, so the device language picks an index into languages, and
        // that index is saved.
        currentLang = PlayerPrefs.GetInt("current_lang", -1);
        if(currentLang == -1){
            if(Application.systemLanguage == SystemLanguage.ChineseTraditional){
                currentLang = 1;
            }else if(Application.systemLanguage == SystemLanguage.ChineseSimplified){
                currentLang = 2;
            }else if(Application.systemLanguage == SystemLanguage.Spanish){
                currentLang = 3;
            }else if(Application.systemLanguage == SystemLanguage.Portuguese){
                currentLang = 4;
            }else{
                currentLang = 0;
            }
            PlayerPrefs.SetInt("current_lang", currentLang);
        }
        lang = LanguageManager.Instance;
        // Index 0 makes no ChangeLanguage call, so the manager keeps the language it already had.
        if(currentLang != 0){
            language = languages[currentLang%languages.Length];
            lang.ChangeLanguage(language);
        }
    }

    private void FindAllTMP(){
        if(textElements == null){
            // Finds all loaded TextMeshProUGUI objects, inactive ones included, so hidden panels
            // are translated too. Their current text becomes the key, so this must run before any
            // label text is replaced.
            textElements = Resources.FindObjectsOfTypeAll<TextMeshProUGUI>();
            keyArray = new string[textElements.Length];
            for(int i=0; i<textElements.Length; i++){
                if(englishFont == null){
                    englishFont = textElements[i].font;
                }
                keyArray[i] =  textElements[i].text;
            }
        }
    }

	private void Start () {
        LanguageUpdate(true);
        MyAnalytics.LogSuccess("StartLang_" + language);
    }

    public void SwitchLanguage(){
        // currentLang grows without wrapping and is reduced modulo the array length when used:
        // from 4 it becomes 5, 5 % 5 = 0 picks "en", and 0 is saved.
        currentLang++;
        language = languages[currentLang%languages.Length];
        lang.ChangeLanguage(language);
        PlayerPrefs.SetInt("current_lang", currentLang%languages.Length);
        LanguageUpdate();
    }

    public string Translate(string str)
    {
        return lang.GetTextValue(str) ?? str;
    }

	private void LanguageUpdate(bool init = false){
        for(int i=0; i<textElements.Length; i++){
            // Labels that start empty are left alone, and a key with no translation puts the key
            // text back.
            if(keyArray[i] == string.Empty) continue;
            string t = lang.GetTextValue(keyArray[i]);
            if(t == null){
                textElements[i].text = keyArray[i];
            }else{
                textElements[i].text = t;
            }
		}
	}
}
