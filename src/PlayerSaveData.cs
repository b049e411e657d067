/*
 * Stores the player's account, settings, story progress and per-chapter checkpoints in
 * ObscuredPrefs under fixed string keys. Each property or method goes straight to storage on every
 * access and keeps no cached copy, so a value written anywhere is seen at once by every reader.
 * The checkpoint properties build their key from a prefix plus the stored NowChapterID, so
 * NowChapterID must be set before they are read or written. Item bags and story-card skips are
 * kept as comma-separated text of pairs. OnUpdateRecord, OnPatchRecord and OnSendRecord reconcile
 * stored progress with the server's copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerSaveData
{
    /// <summary>
    /// The constructor is private, so outside code reaches the shared instance only through
    /// s_PlayerData, which this assignment fills in while the static initializer runs.
    /// </summary>
    PlayerSaveData()
    {
        s_PlayerData = this;
    }


    #region Player Info

    /// <summary>
    /// 玩家帳號
    /// </summary>
    public ObscuredString UserAccount
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetString("UserAccount", string.Empty);
        }
        set    // 設定時
        {
            ObscuredPrefs.SetString("UserAccount", value);
        }
    }

    /// <summary>
    /// 玩家密碼
    /// </summary>
    public ObscuredString UserPassword
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetString("UserPassword", string.Empty);
        }
        set    // 設定時
        {
            ObscuredPrefs.SetString("UserPassword", value);
        }
    }

    /// <summary>
    /// 鑰匙
    /// </summary>
    public ObscuredString UserAuthkey
    {
        get
        {
            return ObscuredPrefs.GetString("UserAuthkey", string.Empty);
        }
        set
        {
            ObscuredPrefs.SetString("UserAuthkey", value);
        }
    }

    /// <summary>
    /// 玩家ID
    /// </summary>
    public ObscuredInt UserID
    {
        get
        {
            return ObscuredPrefs.GetInt("UserID", 0);
        }
        set
        {
            ObscuredPrefs.SetInt("UserID", value);
        }
    }


    /// <summary>
    /// 玩家暱稱
    /// </summary>
    public ObscuredString UserName
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetString("UserName", string.Empty);
        }
        set    // 設定時
        {
            ObscuredPrefs.SetString("UserName", value);
        }
    }

    /// <summary>
    /// 玩家FBID
    /// </summary>
    public ObscuredString FBUserID
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetString("FBUserID", string.Empty);
        }
        set    // 設定時
        {
            ObscuredPrefs.SetString("FBUserID", value);
        }
    }

    /// <summary>
    /// 是否已綁定FB
    /// </summary>
    public ObscuredBool IsBindFB
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetBool("IsBindFB", false);
        }
        set    // 設定時
        {
            ObscuredPrefs.SetBool("IsBindFB", value);
        }
    }

    /// <summary>
    /// 玩家OS種類(登入賴)
    /// 0 : iOS
    /// 1 : Android
    /// </summary>
    public int UserOsType
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetInt("UserOsType", 0);
        }
        set    // 設定時
        {
            ObscuredPrefs.SetInt("UserOsType", value);
        }
    }
    #endregion



    #region Game Version

    /// <summary>
    /// 遊戲版本
    /// </summary>
    public string Version
    {
        get    // 讀取時
        {
            return ObscuredPrefs.GetString("Version", "1.0.0");
        }
        set    // 設定時
        {
            ObscuredPrefs.SetString("Version", value);
        }
    }
	

	public string Language
	{
		get    // 讀取時
		{
			return ObscuredPrefs.GetString ("Language", "English");
		}
		set    // 設定時
		{
			ObscuredPrefs.SetString ("Language", value);
		}
	}

    #endregion

    #region Warning Message Box
    public ObscuredBool IsChineseVer
    {
        get     // 讀取時
        {
            return ObscuredPrefs.GetBool("IsChineseVer", false);
        }
        set     // 設定時
        {
            ObscuredPrefs.SetBool("IsChineseVer", value);
        }
    }

    #endregion

    #region Audio & Sound Setting

    public ObscuredBool IsMute
    {
        get     // 讀取時
        {
            return ObscuredPrefs.GetBool("IsMute", false);
        }
        set     // 設定時
        {
            ObscuredPrefs.SetBool("IsMute", value);
        }
    }

    public float BGMVolume
    {
        get     // 讀取時
        {
            return ObscuredPrefs.GetFloat("BGMVolume", 0.15f);
        }
        set     // 設定時
        {
            ObscuredPrefs.SetFloat("BGMVolume", value);

        }
    }

    public float EffectSoundVolume
    {
        get     // 讀取時
        {
            return ObscuredPrefs.GetFloat("EffectSoundVolume", 1.00f);
        }
        set     // 設定時
        {
            ObscuredPrefs.SetFloat("EffectSoundVolume", value);

        }
    }

    public float Volume
    {
        get     // 讀取時
        {
            return ObscuredPrefs.GetFloat("Volume", 1.00f);
        }
        set     // 設定時
        {
            ObscuredPrefs.SetFloat("Volume", value);

        }
    }
    #endregion

    #region Item

    /// <summary>
    /// 遊戲道具
    /// </summary>
    public List<MyGameItem> GameItemBag
    {
        // Builds a new list from storage on each read, so changes to the returned list are not
        // saved until the whole list is assigned back.
        get	// 讀取時
        {

            List<MyGameItem> itemList = new List<MyGameItem>();
            string data = ObscuredPrefs.GetString("GameItemBag", string.Empty);

            // The setter writes a trailing comma, so "3,5,7,1," splits into "3","5","7","1","" and
            // the loop reads items (3,5) and (7,1), then stops at the empty last token.
            string[] splitStr = data.Split(',');

            for (int i = 0; i < splitStr.Length; i += 2)
            {
                // Nothing stored gives a single empty token, so the bag comes back as an empty
                // list.
                if (splitStr.Length == 1) break;
                if (splitStr[i] == string.Empty || splitStr[i] == string.Empty) break;
                // Even tokens are item IDs and odd tokens are counts; a token that is not a whole
                // number makes int.Parse throw.
                MyGameItem item = new MyGameItem(int.Parse(splitStr[i]), int.Parse(splitStr[i + 1]));
                itemList.Add(item);
            }

            return itemList;
        }
        set	// 設定時
        {

            // Each item becomes "ID,count,"; an empty list writes an empty string, the same as
            // OnClearItems.
            List<MyGameItem> items = value;
            string data = string.Empty;

            StringBuilder item_sb = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                item_sb.Append(items[i].itemID).Append(',').Append(items[i].itemNumber).Append(',');
            }

            data = item_sb.ToString();

            ObscuredPrefs.SetString("GameItemBag", data);
        }
    }

    public void OnClearItems()
    {
        ObscuredPrefs.SetString("GameItemBag", string.Empty);
    }

	#endregion

	#region QA Function

	/// <summary>
	/// Stored under "EnergyPoint", a key separate from the per-chapter "EnergySaved" values;
	/// GameAnger likewise uses "AngerPoint".
	/// </summary>
	public ObscuredInt GameEnergy
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("EnergyPoint", 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("EnergyPoint", value);

		}
	}

	public ObscuredInt GameAnger
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("AngerPoint", 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("AngerPoint", value);

		}
	}

	/// <summary>
	/// OnUpdateRecord compares new IDs against this value and raises it only upward; every write is
	/// logged.
	/// </summary>
	public ObscuredInt ProgressChapterID
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetInt
				(
					"ProgressChapterID",
					120001
				);
		}
		set    // 設定時
		{
			MyGameTools.ShowLog ("Set ProgressChapterID: " + value);
			ObscuredPrefs.SetInt ("ProgressChapterID", value);

		}
	}

	public ObscuredInt Story1ProgressID
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetInt
				(
					"Story1ProgressID",
					120001
				);
		}
		set    // 設定時
		{
			MyGameTools.ShowLog ("Set Story1ProgressID: " + value);
			ObscuredPrefs.SetInt ("Story1ProgressID", value);

		}
	}

	public ObscuredInt Story2ProgressID
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetInt
				(
					"Story2ProgressID",
					120007
				);
		}
		set    // 設定時
		{
			MyGameTools.ShowLog ("Set Story2ProgressID: " + value);
			ObscuredPrefs.SetInt ("Story2ProgressID", value);

		}
	}

	public ObscuredInt Story3ProgressID
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetInt
				(
					"Story3ProgressID",
					120013
				);
		}
		set    // 設定時
		{
			MyGameTools.ShowLog ("Set Story3ProgressID: " + value);
			ObscuredPrefs.SetInt ("Story3ProgressID", value);

		}
	}

	public ObscuredBool IsCompleteStoryI
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsCompleteStoryI",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsCompleteStoryI", value);
		}
	}

	public ObscuredBool IsCompleteStoryII
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsCompleteStoryII",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsCompleteStoryII", value);

		}
	}

	public ObscuredBool IsCompleteStoryIII
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsCompleteStoryIII",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsCompleteStoryIII", value);
		}
	}

	public ObscuredBool IsEndingI
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsEndingI",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsEndingI", value);

		}
	}

	/// <summary>
	/// Saves the time only if no time is stored yet (0) or the new time is not larger: with 90
	/// stored, 80 replaces it and 100 is dropped. A real time of 0 cannot be told apart from an
	/// empty slot.
	/// </summary>
	public void SetChpaterBestTime(int chapter, int time)
	{
		int bestTime = GetChpaterBestTime( chapter );
		if( bestTime != 0 && bestTime < time ) return;

		ObscuredPrefs.SetInt( "BestTime" + chapter, time );
	}

	/// <summary>
	/// The key is "BestTime" followed by the chapter number, so chapter 5 uses "BestTime5".
	/// </summary>
	public ObscuredInt GetChpaterBestTime(int chapter)
	{
		return ObscuredPrefs.GetInt( "BestTime" + chapter, 0);
	}

	/// <summary>
	/// Chooses which chapter's keys every NowChap… property and IsNowChapterSaved read and write;
	/// changing it switches all of them to another chapter's save.
	/// </summary>
	public ObscuredInt NowChapterID
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetInt
				(
					"NowChapterID",
					120001
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetInt ("NowChapterID", value);
		}
	}

	public ObscuredBool IsShowEnemyInfo
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsShowEnemyInfo",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsShowEnemyInfo", value);
		}
	}

	public ObscuredFloat JoyStickScaler
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetFloat
				(
					"JoyStickScaler",
					0.5f
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetFloat ("JoyStickScaler", value);
		}
	}

	public ObscuredBool IsTestMode
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsTestMode",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsTestMode", value);
		}
	}
	public ObscuredBool IsTestVersion
	{
		get    // 讀取時
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsTestVersion",
					false
				);
		}
		set    // 設定時
		{
			ObscuredPrefs.SetBool ("IsTestVersion", value);
		}
	}	

	#endregion

	#region Set Story Card Skip

	public Dictionary<int, bool> StoryCardSkip
	{
		// Returns a new dictionary on each read; edits must be assigned back through the setter to
		// be saved.
		get	// 讀取時
		{
			Dictionary<int, bool> skips = new Dictionary<int, bool>();

			string skipsStr = ObscuredPrefs.GetString( "StoryCardSkip", string.Empty );

			// With nothing stored, every stage in s_StageMap starts as not skipped, and that list
			// is saved at once so later reads take the parsing branch.
			if( skipsStr == string.Empty )
			{
				StringBuilder skips_sb = new StringBuilder();

				foreach(KeyValuePair<int, StageStaticData> pair in StageStaticData.s_StageMap)
				{
					skips.Add( pair.Key, false );
					skips_sb.Append(pair.Key).Append(',').Append(0).Append(',');
				}

				ObscuredPrefs.SetString( "StoryCardSkip", skips_sb.ToString() );
			}
			else
			{
				// Text is laid out as "stageID,flag," pairs; the trailing comma leaves an empty
				// last token, which ends the loop.
				string[] splitStr = skipsStr.Split( ',' );

				for (int i = 0; i < splitStr.Length; i +=2 )
				{
					if( splitStr[ i ] == string.Empty ) break;

					// Only "1" means skip; any other flag reads as false. A stage ID that appears
					// twice makes Dictionary.Add throw.
					if( splitStr[ i + 1 ] == "1" )
					{
						skips.Add( int.Parse( splitStr[ i ] ), true);
					}
					else
					{
						skips.Add( int.Parse( splitStr[ i ] ), false);
					}
				}


			}

			return skips;
		}
		// Writes true as 1 and false as 0 in the same pair layout the getter parses, replacing the
		// whole stored list.
		set	// 設定時
		{
			System.Text.StringBuilder skips_sb = new System.Text.StringBuilder();
			int state;

			foreach( var pair in value )
			{
				
				if (pair.Value == true) { state = 1; } 
				else { state = 0; }

				skips_sb.Append(pair.Key).Append(',').Append( state ).Append(',');
				
			}

			ObscuredPrefs.SetString( "StoryCardSkip", skips_sb.ToString() );
		}
	}

	#endregion

	#region Tutorial

	public bool IsOpening
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsOpening", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsOpening", value);
		}
	}

	public bool IsGetNewBieItem
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsGetNewBieItem", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsGetNewBieItem", value);
		}
	}

	#endregion

	#region Quest Function

	/// <summary>
	/// Uses the same "IsChapSaved" key family as IsNowChapterSaved, so GetChapterSaved(id) and
	/// IsNowChapterSaved read one flag when NowChapterID equals id.
	/// </summary>
	public bool GetChapterSaved(int chapID)
	{
		return ObscuredPrefs.GetBool ("IsChapSaved" + chapID, false); 
	}

	public void SetChapterSaved(int chapID)
	{
		ObscuredPrefs.SetBool( "IsChapSaved" + chapID, true );
	}

	/// <summary>
	/// Reads NowChapterID on each access to build the key, so the answer follows whichever chapter
	/// is current at that moment.
	/// </summary>
	public bool IsNowChapterSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsChapSaved" + NowChapterID, false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsChapSaved" + NowChapterID, value);
		}
	}

	public float NowChapterTimeSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetFloat ("ChapTimeSaved" + NowChapterID, 0f);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetFloat ("ChapTimeSaved" + NowChapterID, value);
		}
	}

	public int NowChapSaltooHpSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("SaltooHpSaved" + NowChapterID, 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("SaltooHpSaved" + NowChapterID, value);
		}
	}

	public int NowChapShiyaHpSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("ShiyaHpSaved" + NowChapterID, 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("ShiyaHpSaved" + NowChapterID, value);
		}
	}

	public int NowChapEnergyItemSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("EnergyItemSaved" + NowChapterID, 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("EnergyItemSaved" + NowChapterID, value);
		}
	}

	public int NowChapEnergySaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("EnergySaved" + NowChapterID, 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("EnergySaved" + NowChapterID, value);
		}
	}

	public int NowChapAngerItemSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("AngerItemSaved" + NowChapterID, 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("AngerItemSaved" + NowChapterID, value);
		}
	}

	public int NowChapAngerSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("AngerSaved" + NowChapterID, 0);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("AngerSaved" + NowChapterID, value);
		}
	}

	/// <summary>
	/// The default of 3 matches the value OnClearChapterSaved writes back, so a cleared chapter and
	/// one never saved report the same life count.
	/// </summary>
	public int NowChapLifeSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetInt ("LifeSaved" + NowChapterID, 3);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetInt ("LifeSaved" + NowChapterID, value);
		}
	}

	public string NowChapterQuestSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetString ( "ChapQuestSaved" + NowChapterID, string.Empty );
		}
		set	// 設定時
		{
			ObscuredPrefs.SetString ("ChapQuestSaved" + NowChapterID, value);
		}
	}

	/// <summary>
	/// Resets only the saved flag, quest text, life count, position, rotation, Saltoo flag and item
	/// counts, each to its getter's default. The time, HP, energy and anger values saved for the
	/// chapter keep whatever was last written.
	/// </summary>
	public void OnClearChapterSaved(int stageID)
	{

		ObscuredPrefs.SetBool ("IsChapSaved" + stageID, false);

		ObscuredPrefs.SetString ("ChapQuestSaved" + stageID, string.Empty);
		ObscuredPrefs.SetInt ("LifeSaved" + stageID, 3);

		ObscuredPrefs.SetVector3 ("PositionSaved" + stageID, Vector3.zero);
		ObscuredPrefs.SetVector3 ("RotationSaved" + stageID, Vector3.zero);

		ObscuredPrefs.SetBool ("IsSaltoorSaved" + stageID, true);
		ObscuredPrefs.SetInt ("EnergyItemSaved" + stageID, 0);
		ObscuredPrefs.SetInt ("AngerItemSaved" + stageID, 0);
	}

	/// <summary>
	/// Collects every stage ID from s_StageMap into a list, then clears that stage's checkpoint and
	/// its trial count.
	/// </summary>
	public void OnClearAllChapterSaved()
	{
		List< int > keys = new List<int>();

		foreach( var pair in StageStaticData.s_StageMap )
		{
			keys.Add( pair.Key );
		}

		foreach ( var item in keys ) 
		{
			OnClearChapterSaved ( item );
			OnClearStageTrialCount ( item );
		}

	}

	/// <summary>
	/// The default is true, and OnClearChapterSaved writes true to the same "IsSaltoorSaved" key.
	/// </summary>
	public bool NowChapIsSaltooSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsSaltoorSaved" + NowChapterID, true);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsSaltoorSaved" + NowChapterID, value);
		}
	}

	public Vector3 NowChapPositionSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetVector3 ("PositionSaved" + NowChapterID, Vector3.zero);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetVector3 ("PositionSaved" + NowChapterID, value);
		}
	}

	public Vector3 NowChapRotationSaved
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetVector3 ("RotationSaved" + NowChapterID, Vector3.zero);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetVector3 ("RotationSaved" + NowChapterID, value);
		}
	}


	#endregion

	#region Link Function

	public bool IsLinkInternet
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsLinkInternet", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsLinkInternet", value);
		}
	}

	public bool IsLinkFacebook
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsLinkFacebook", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsLinkFacebook", value);
		}
	}

	public bool IsPayment
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsPayment", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsPayment", value);
		}
	}

	public bool IsPassPayment
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsPassPayment", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsPassPayment", value);
		}
	}

	#endregion

	#region Change Input Type

	public bool IsUseKeyboard
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsUseKeyboard", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsUseKeyboard", value);
		}
	}

	#endregion

	#region Set Asset Bundle
	public bool IsDownload
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsDownload", true);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsDownload", value);
		}
	}

	public bool IsTV
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsTV", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsTV", value);
		}
	}

	/// <summary>
	/// Stored under the key "IsTestTV", so any code reading that key sees this flag.
	/// </summary>
	public bool IsDemo
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("IsTestTV", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("IsTestTV", value);
		}
	}

	#endregion

	#region Stage Trial Count

	/// <summary>
	/// The count starts at 0 for a stage never tried; OnAddStageTrialCount raises it by one and
	/// OnClearStageTrialCount sets it back to 0.
	/// </summary>
	public int GetStageTrialCount(int stage)
	{
		return ObscuredPrefs.GetInt ("TrialCount" + stage, 0); 
	}

	/// <summary>
	/// Reads and writes as two separate steps, so a stored 2 becomes 3.
	/// </summary>
	public void OnAddStageTrialCount( int stage)
	{
		int newCount = GetStageTrialCount( stage ) + 1;

		ObscuredPrefs.SetInt ("TrialCount" + stage, newCount); 
	}

	public void OnClearStageTrialCount( int stage)
	{
		ObscuredPrefs.SetInt ("TrialCount" + stage, 0); 
	}

	#endregion

	#region InGame

	public bool InGame
	{
		get	// 讀取時
		{
			return ObscuredPrefs.GetBool ("InGame", false);
		}
		set	// 設定時
		{
			ObscuredPrefs.SetBool ("InGame", value);
		}
	}

	#endregion

	#region Player Score

	/// <summary>
	/// Only a higher ID than the stored progress is saved as ProgressChapterID, uploads the record
	/// and updates the per-story progress; a lower or equal ID (a replayed chapter) changes nothing.
	/// </summary>
	public void OnUpdateRecord( int newRecordID, bool isFirst = false )
	{
		// Example: with 120003 stored and newRecordID 120005 in story 1, the record is uploaded,
		// Story1ProgressID becomes 120005, IsCompleteStoryI takes that stage's IsFinal, and
		// ProgressChapterID becomes 120005.
		int lastProgress = ProgressChapterID;

		MyGameTools.ShowLog( "舊進度："+ lastProgress );
		MyGameTools.ShowLog( "new進度:"+ newRecordID );

		if (newRecordID > lastProgress)
		{
			OnSendRecord( newRecordID );

			lastProgress = newRecordID;

			// Indexes s_StageMap directly, so the new ID is expected to be a key there.
			int storyID = StageStaticData.s_StageMap [lastProgress].Story;
			bool isFinal = StageStaticData.s_StageMap [lastProgress].IsFinal == 1;

			// A story number other than 1, 2 or 3 leaves every per-story field alone and only
			// ProgressChapterID moves.
			if (storyID == 3) 
			{
				Story3ProgressID = lastProgress;
				// When isFirst is true the per-story ID still moves, but the completion flag keeps
				// its stored value.
				if( !isFirst ) IsCompleteStoryIII = isFinal;
			} 
			else if (storyID == 2) 
			{
				Story2ProgressID = lastProgress;
				if( !isFirst ) IsCompleteStoryII = isFinal;
			} 
			else if (storyID == 1) 
			{
				Story1ProgressID = lastProgress;
				if( !isFirst ) IsCompleteStoryI = isFinal;
			}

			// Written after the per-story fields, so by the time this value rises they already
			// match it.
			ProgressChapterID = lastProgress;

			MyGameTools.ShowLog( "更新進度：" + lastProgress );
			MyGameTools.ShowLog( string.Format( "關卡進度：{0}, {1}, {2}", Story1ProgressID, Story2ProgressID, Story3ProgressID ) );
		}
		else {
			return;
		}
	
		MyGameTools.ShowLog( string.Format( "關卡進度：{0}, {1}, {2}", Story1ProgressID, Story2ProgressID, Story3ProgressID ) );
	}

	/// <summary>
	/// Reconciles local progress with the server's record ID. Equal values do nothing, a higher
	/// local value is uploaded, and a higher server value replaces the local story fields.
	/// </summary>
	public void OnPatchRecord( int serverRecordID, bool isForceModify = false )
	{
		int lastProgress = ProgressChapterID;

		// A completed story's own progress ID overrides ProgressChapterID, with story III checked
		// first, then II, then I.
		if( IsCompleteStoryIII ) lastProgress = Story3ProgressID;

		else if( IsCompleteStoryII ) lastProgress = Story2ProgressID;

		else if( IsCompleteStoryI ) lastProgress = Story1ProgressID;

		MyGameTools.ShowLog( "server進度："+ serverRecordID );
		MyGameTools.ShowLog( "local進度："+ lastProgress );

		// Forcing sets local progress to 0, so any positive server ID takes the adopt branch
		// below.
		if( isForceModify ) lastProgress = 0;

		if (lastProgress == serverRecordID)
		{
			return;

		}
		else if (lastProgress > serverRecordID)
		{
			// Local is ahead, so the local ID is sent; nothing stored locally changes.
			OnSendRecord( lastProgress );

		}
		else {
			// Unlike OnUpdateRecord, the completion flag is always overwritten here; a server ID
			// of a non-final stage clears that story's completion.
			lastProgress = serverRecordID;

			int storyID = StageStaticData.s_StageMap [lastProgress].Story;
			bool isFinal = StageStaticData.s_StageMap [lastProgress].IsFinal == 1;
			if (storyID == 3) 
			{
				Story3ProgressID = lastProgress;
				IsCompleteStoryIII = isFinal;
			} 
			else if (storyID == 2) 
			{
				Story2ProgressID = lastProgress;
				IsCompleteStoryII = isFinal;
			} 
			else if (storyID == 1) 
			{
				Story1ProgressID = lastProgress;
				IsCompleteStoryI = isFinal;
			}

			ProgressChapterID = lastProgress;

			MyGameTools.ShowLog( "更新server進度：" + lastProgress );
			MyGameTools.ShowLog( string.Format( "關卡進度：{0}, {1}, {2}", Story1ProgressID, Story2ProgressID, Story3ProgressID ) );

		}
	
		MyGameTools.ShowLog( string.Format( "關卡進度：{0}, {1}, {2}", Story1ProgressID, Story2ProgressID, Story3ProgressID ) );
	}

	/// <summary>
	/// Uploads a stage ID with "set_user_chapter". It returns without calling the API when
	/// IsLinkInternet is false, and logs an error and returns when the ID is not in s_StageMap.
	/// </summary>
	public void OnSendRecord( int stageID )
	{
		if ( ! IsLinkInternet ) return;

		if ( ! StageStaticData.s_StageMap.ContainsKey ( stageID ) ) 
		{
			Debug.LogError("無效的關卡ID");
			return;
		}

		MyAPIManager api = MyAPIManager.s_MyAPIManager;
		bool isShowLoading = false;
		string method = "set_user_chapter";

		// The callback is built once and kept in the static field, so every later upload reuses
		// the same delegate.
		if ( s_SendRecordCallback == null )
		{
			s_SendRecordCallback = ( JSONObject obj ) =>
			{
				// A response with an "error" field is logged and ends the callback; otherwise
				// success is logged only when the response's b value is true.
				if ( obj.HasField ( "error" ) )
				{
					string error = obj.GetField ( "error" ).str;
					MyGameTools.ShowLog ( "API Error: " + error );
					return;
				}

				if ( obj.b )
				{
					MyGameTools.ShowLog ( "API Success: 上傳關卡記錄" );
				}
			};
		}

		// Passes false for isShowLoading, and the callback runs whenever the API manager completes
		// the call.
		api.Call (isShowLoading, method, s_SendRecordCallback, stageID);

	}

	/// <summary>
	/// Static, so the cached delegate is shared by every call to OnSendRecord.
	/// </summary>
	private static Action< JSONObject > s_SendRecordCallback;
		#endregion

	#region UDID record

	public bool IsSetUDID
	{
		get
		{
			return
				ObscuredPrefs.GetBool
				(
					"IsSetUDID",
					false
				);
		}
		set
		{
			ObscuredPrefs.SetBool ("IsSetUDID", value);
		}
	}

	#endregion


	/// <summary>
	/// Running the private constructor here also sets this field inside it; the initializer then
	/// stores the same instance.
	/// </summary>
	public static PlayerSaveData s_PlayerData = new PlayerSaveData ();
}
