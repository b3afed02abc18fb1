/*
 * Static wrappers that send Unity Analytics custom events, each with a dictionary of one to four
 * entries. Every method first returns when the static logging switch is off. LogClick,
 * LogTokenBuy, LogCoinBuy, LogGemExchange, LogFail, LogSuccess and LogTransaction send under a
 * "HACK_"-prefixed event name when GameController.fingHacker is set, so those events are filed
 * under separate names. The other methods always use one fixed name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class MyAnalytics : MonoBehaviour {
    /// <summary>
    /// Static and shared by all callers, so setting it false silences every method here.
    /// </summary>
    public static bool logging = true;

    /// <summary>
    /// The type argument is both the event name and the parameter key, e.g. LogClick("Shop") sends
    /// event "Click" with {"Click": "Shop"}.
    /// </summary>
    public static void LogClick(string click, string type="Click"){
        if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_" + type, new Dictionary<string, object>{{type , click}});
        }else{
            Analytics.CustomEvent(type, new Dictionary<string, object>{{type , click}});
        }
    }


    public static void LogTokenBuy(string item){
        if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_TokenBuy", new Dictionary<string,object>{{"Item" , item}});
        }else{
            Analytics.CustomEvent("TokenBuy", new Dictionary<string,object>{{"Item" , item}});
        } 
    }

    public static void LogCoinBuy(string item){
        if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_CoinBuy", new Dictionary<string,object>{{"Item" , item}});
        }else{
            Analytics.CustomEvent("CoinBuy", new Dictionary<string,object>{{"Item" , item}});
        } 
    }

    /// <summary>
    /// Sends the gem count passed in beside the item, both in one event.
    /// </summary>
    public static void LogGemExchange(string item, int gemsLeft){
        if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_GemUse", new Dictionary<string,object>{{"GemsLeft", gemsLeft}, {"Item" , item}});
        }else{
            Analytics.CustomEvent("GemUse", new Dictionary<string,object>{{"GemsLeft", gemsLeft}, {"Item" , item}});
        }
    }

    
	/// <summary>
	/// Sends under the fixed tag "WTF_New2" with only the type value.
	/// </summary>
	public static void LogWTF(string uid, string type){
        if(!logging) return;
        string eventTag = "WTF_New2";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"Type" , type}});
    }

    public static void LogEquip(string equipment){
        if(!logging) return;
        string eventTag = "Equip";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"Equip", equipment}});
    }

    /// <summary>
    /// The Id joins type and id, so type "Sword" with id "3" gives "Sword_3".
    /// </summary>
    public static void LogUpgrade(string type, string id){
        if(!logging) return;
        string eventTag = "Upgrade";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"Type" , type}, {"Id", type+"_"+id}});
    }

    public static void LogSurvivalCraft(string id){
        if(!logging) return;
        string eventTag = "SurvivalCraft";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"SurvivalCraft", id}});
    }

    public static void LogCraft(string id){
        if(!logging) return;
        string eventTag = "Craft";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"Craft", id}});
    }

    public static void LogCombine(string id){
        if(!logging) return;
        string eventTag = "Combine";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"Combine", id}});
    }

    public static void LogScreen(string screen){
        if(!logging) return;
        string eventTag = "Screen";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"Screen", screen}});
    }

    /// <summary>
    /// Same scheme as LogClick, with failType as both event name and key; it defaults to "Fail".
    /// </summary>
    public static void LogFail(string fail, string failType = "Fail")
    {
        if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_" + failType, new Dictionary<string, object>{{failType , fail}});
        }else{
            Analytics.CustomEvent(failType, new Dictionary<string, object>{{failType , fail}});
        }
  

    }

    /// <summary>
    /// The level is prefixed, so level "7" is sent as "lv_7".
    /// </summary>
    public static void LogDead(string level, string killedBy){
        if(!logging) return;
        string eventTag = "Dead";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"level", "lv_"+level}, {"killedBy", killedBy}});
    }

    public static void LogAchievementClaim(string value)
    {
        if(!logging) return;
        string eventTag = "AchievementClaim";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"AchievementClaim", value}});
    }


    /// <summary>
    /// Unlike LogClick, the event name is fixed at "Success", and only the flag changes it.
    /// </summary>
    public static void LogSuccess(string success)
    {
         if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_Success", new Dictionary<string, object>{{"Success" , success}});
        }else{
            Analytics.CustomEvent("Success", new Dictionary<string, object>{{"Success" , success}});
        }

    }

    
    public static void LogFBPID(string postId)
    {
        if(!logging) return;
        string eventTag = "FBPostID";
        Analytics.CustomEvent(eventTag, new Dictionary<string, object>{{"PostID" , postId}});
    }

    /// <summary>
    /// All four values are strings, price included, so they are sent as text.
    /// </summary>
    public static void LogTransaction(string currency, string price, string title, string platform)
    {
        if(!logging) return;
        if(GameController.fingHacker){
            Analytics.CustomEvent("HACK_Purchase", new Dictionary<string, object>{{"Currency" , currency}, {"Price" , price}, {"Title" , title}, {"Platform" , platform}});
        }else{
            Analytics.CustomEvent("Purchase", new Dictionary<string, object>{{"Currency" , currency}, {"Price" , price}, {"Title" , title}, {"Platform" , platform}});
        }

    }

}
