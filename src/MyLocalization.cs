/*
 * Stores translated strings per language in a static map keyed by ID and tracks the current
 * language name. InitStaticData reads the saved language, finds the Fungus Localization component
 * by tag and loads the table once. SetLanguage saves a new choice, switches Fungus and calls
 * ChangeLanguage, which refreshes every registered LocalizeUI and then every listener. Get picks
 * the column for the current language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fungus;

// you can edit this class.
public class MyLocalization 
{	
	public int ID;
	public string Type;
	public string TraditionalChinese;
	public string SimplifiedChinese;
	public string English;
	public string Portuguese;
	public string Spanish;
	public string French;
	public string Italian;
	public string German;

	// add to pool
	public static Dictionary<int, MyLocalization> s_LocalizationMap = new Dictionary<int, MyLocalization>(); 
    /// <summary>
    /// Holds a language name as text; Get matches it against the column names above.
    /// </summary>
    public static string Language = null;
    public static Localization m_FungusLocalization = null;

    /// <summary>
    /// These callbacks run in order on every language change, after all registered LocalizeUI
    /// objects are refreshed.
    /// </summary>
    public static List<Action> m_ChangeLanguageListener = new List<Action>(); 
    public static List<LocalizeUI> m_localizeUI = new List<LocalizeUI>(); 

	public static void InitStaticData( string inDataText )
	{
        // The language and Fungus setup run on every call, even when the table is already loaded
        // and the method returns early below.
        Language = PlayerSaveData.s_PlayerData.Language;
        m_FungusLocalization = GameObject.FindWithTag("FungusLocalization").GetComponent<Localization>();

        switch(Language)
        {
            // English selects Fungus's language with an empty string instead of its name; every
            // other language passes its name.
            case "English":
                m_FungusLocalization.SetActiveLanguage(String.Empty, true);
                break;
            default:
                m_FungusLocalization.SetActiveLanguage(Language, true);
                break;
        }
            

        if (s_LocalizationMap.Count > 0) {
			return;
		}
		MyDataTable dataTable = new MyDataTable( inDataText );
		MyLocalization[] dataObjTable = dataTable.CreateDataObjectByTable<MyLocalization>();
		foreach (MyLocalization data in dataObjTable) 
        {
            if( s_LocalizationMap.ContainsKey( data.ID ) )
            {
                Debug.Log( "ID重複:" + data.ID );
                continue;
            }
            s_LocalizationMap.Add(data.ID, data);
		}   
	}

    /// <summary>
    /// The save data and Language are updated before listeners run, so callbacks already see the
    /// new language.
    /// </summary>
    public static void SetLanguage( MyLanguage language )
    {
        switch (language)
        {
            case MyLanguage.English:
                PlayerSaveData.s_PlayerData.Language = language.ToString();
                Language = MyLanguage.English.ToString();
                m_FungusLocalization.SetActiveLanguage(String.Empty, true);
                break;

            default:
                PlayerSaveData.s_PlayerData.Language = language.ToString();
                Language =language.ToString();
                m_FungusLocalization.SetActiveLanguage(language.ToString(), true);
                break;
        }

        ChangeLanguage();
    }

    public static void ChangeLanguage()
    {
        // LocalizeUI
        for (int i = 0; i < m_localizeUI.Count; i++) {
            if (m_localizeUI != null) {
                m_localizeUI[i].OnLocalize();
                m_localizeUI[i].OnSetFont();
            }
        }

        for (int i = 0; i < m_ChangeLanguageListener.Count; i++) {
            m_ChangeLanguageListener[i]();
        }
    }

    public static void AddLocalizeUI(LocalizeUI the_UI)
    {
        m_localizeUI.Add(the_UI);
    }

    public static void RemoveLocalizeUI(LocalizeUI the_UI)
    {
        m_localizeUI.Remove(the_UI);
    }

    /// <summary>
    /// Returns an empty string when the table is empty, no language is set, or the language matches
    /// none of the cases. A key missing from the table returns the number itself, so with Language
    /// "French" a missing key 42 yields "42".
    /// </summary>
    public static string Get(int key)
    {
        if (s_LocalizationMap.Count < 1) {
            return String.Empty;
        }

        if (String.IsNullOrEmpty(Language)){
            return String.Empty;
        }

        switch (Language)
        {
            case "English":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].English : key.ToString();
            case "TraditionalChinese" : 
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].TraditionalChinese : key.ToString();
            case "SimplifiedChinese":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].SimplifiedChinese : key.ToString();
            case "Portuguese":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].Portuguese : key.ToString();
            case "Spanish":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].Spanish : key.ToString();
            case "French":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].French : key.ToString();
            case "Italian":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].Italian : key.ToString();
            case "German":
                return s_LocalizationMap.ContainsKey(key)? s_LocalizationMap[key].German : key.ToString();
        }
        
        return String.Empty;
    }
}
