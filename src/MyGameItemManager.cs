/*
 * Holds the player's item bag as a dictionary keyed by item ID. In Awake it registers with the
 * MyGameEventManager singleton, then loads the bag from PlayerSaveData. AddGameItem and
 * RemoveGameItem copy the bag back into the save data and raise BagChangeCallback after changing
 * it. AddGameItem clamps counts to the stack limit and by default schedules UseGameItem two
 * seconds later. UseGameItem removes the items and applies an effect chosen by property, or swaps
 * equipment and queues a weapon pickup scene guarded by m_waitGetWeapon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyGameItemManager : MonoBehaviour
{
    /// <summary>
    /// Invoked with no arguments after new-bie grants, AddGameItem and RemoveGameItem change the
    /// bag; OnUpdateStoreItem does not raise it.
    /// </summary>
    public Action BagChangeCallback;

	private bool m_waitGetWeapon = false;
    /// <summary>
    /// Values are the same MyGameItem objects SaveItemBag hands to the save data, so changing
    /// itemNumber here also changes the saved entries.
    /// </summary>
    private Dictionary<int, MyGameItem> m_GameItemBag = new Dictionary<int, MyGameItem>();
    /// <summary>
    /// Returns the live dictionary, not a copy; edits made through it skip SaveItemBag and
    /// BagChangeCallback.
    /// </summary>
    public Dictionary<int, MyGameItem> MyGameItemBag
    {
        get
        {
            return this.m_GameItemBag;
        }
    }

    public bool WaitGetWeapon
    {
        get
        {
            return m_waitGetWeapon;
        }
    }

    void Awake()
    {
        // Registration reads the singleton, so it must already exist when this Awake runs.
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
        this.InitItemBag();
    }

    void InitItemBag()
    {
        m_GameItemBag.Clear();
        // Dictionary.Add throws if the saved list holds the same itemID twice; the saved objects
        // themselves become the bag values.
        foreach (MyGameItem item in PlayerSaveData.s_PlayerData.GameItemBag)
        {
            m_GameItemBag.Add(item.itemID, item);
            MyGameTools.ShowLog(string.Format("item: {0} x{1}", item.itemID, item.itemNumber));
        }
    }

    void SaveItemBag()
    {
        List<MyGameItem> items = new List<MyGameItem>();
        items.AddRange(m_GameItemBag.Values);
        // Replaces the saved list with a new list of the bag's current values, in dictionary
        // enumeration order.
        PlayerSaveData.s_PlayerData.GameItemBag = items;
    }

    void BagCallback()
    {
        if(BagChangeCallback != null)
        {
            BagChangeCallback();
        }
    }

    /// <summary>
    /// Merges each granted item: an existing ID gets the count added, and a new ID stores the
    /// passed object itself. No stack clamp or notification applies here, unlike AddGameItem.
    /// </summary>
    public void OnAddNewBieItem(MyGameItem[] items, Action callback)
    {
        foreach (MyGameItem item in items)
        {
            if (this.m_GameItemBag.ContainsKey(item.itemID))
            {
                this.m_GameItemBag[item.itemID].itemNumber += item.itemNumber;
            }
            else
            {
                this.m_GameItemBag.Add(item.itemID, item);
            }
        }
        
        SaveItemBag();
        BagCallback();

        Debug.Log("領取新手道具");
        
        PlayerSaveData.s_PlayerData.IsGetNewBieItem = true;
        callback();
    }

    public bool AddGameItem(MyGameItem game_item, bool isimmediate = true)
    {
        if (game_item.itemNumber == 0)
        {
            Debug.LogError("帶入的道具數量不可為0");
            return false;
        }

        return this.AddGameItem(game_item.itemID, game_item.itemNumber, isimmediate);
    }

    public bool AddGameItem(int item_id, int item_number = 1, bool isimmediate = true)
    {
        //帶入數字不可為0
        if (item_number == 0)
        {
            Debug.LogError("帶入的道具數量不可為0");
            return false;
        }

        //添加道具至背包字典裡
        if (this.m_GameItemBag.ContainsKey(item_id))
        {
            this.m_GameItemBag[item_id].itemNumber += item_number;
        }
        else
        {
            this.m_GameItemBag.Add(item_id, new MyGameItem(item_id, item_number));
        }

		//如果大於道具的最大持有值就把數量歸零
		if (this.m_GameItemBag[item_id].itemNumber > GameItemStaticDate.s_GameItemMap[item_id].ItemStack)
		{
			this.m_GameItemBag[item_id].itemNumber = GameItemStaticDate.s_GameItemMap[item_id].ItemStack;
		}

        SaveItemBag();
        BagCallback();

        //通知獲得道具事件
		if(GameItemStaticDate.s_GameItemMap[item_id].ItemType != 5 && GameItemStaticDate.s_GameItemMap[item_id].ItemType != 6) 
		{
	        MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.GameItemAdd, new MyGameItem(item_id, item_number));
		}
        MyGameTools.ShowLog("獲得道具ID: " + item_id + " 數量: " + item_number);

        //判斷是否馬上使用
        if (isimmediate)
        {
            // The effect fires after 2 seconds and uses at most the count the clamp kept.
            StartCoroutine(this.immediateUse(item_id, Mathf.Min(item_number, this.m_GameItemBag[item_id].itemNumber)));
        }

        return true;
    }

    public bool RemoveGameItem(int item_id, int item_number = 1)
    {
        //帶入數字不可為0
        if (item_number == 0)
        {
            Debug.LogError("帶入的道具數量不可為0");
            return false;
        }

        //扣除道具至背包字典裡
        if (this.m_GameItemBag.ContainsKey(item_id))
        {
            // check_number is what would remain: holding 3 and removing 3 gives 0 and deletes the
            // entry, while removing 4 gives -1 and fails with the bag unchanged. Items whose
            // IsTrash is false return true before any change, without saving or raising the
            // callback.
            int check_number = this.m_GameItemBag[item_id].itemNumber - item_number;

            //扣除道具須為可丟棄
            if (!GameItemStaticDate.s_GameItemMap[item_id].IsTrash)  return true;

            //判斷道具足夠否
            if (check_number > 0)
            {
                this.m_GameItemBag[item_id].itemNumber -= item_number;
            }
            else if (check_number == 0)
            {
                this.m_GameItemBag.Remove(item_id);
            }
            else if (check_number < 0)
            {
                Debug.LogError("道具數量不足");
                return false;
            }
        }
        else
        {
            Debug.LogWarning("包包裡沒有此道具");
            return false;
        }

        SaveItemBag();
        BagCallback();

        MyGameTools.ShowLog("扣除道具ID: " + item_id + " 數量: " + item_number);

        return true;
    }

    public void UseGameItem(int itemid, int number = 1)
    {
        // A failed removal logs and applies nothing; a successful one applies an effect scaled by
        // number.
        if (!this.RemoveGameItem(itemid, number))
        {
            Debug.LogError("扣除道具失敗");
            return;
        }

        float value = GameItemStaticDate.s_GameItemMap[itemid].ChangeValue;
        int type = GameItemStaticDate.s_GameItemMap[itemid].ItemProperty;
        string key_name = string.Empty;

        // Equipment (EquipmentPart non-zero) reuses type as the character ID and passes
        // ChangeValue, truncated to int, as the equipment to switch to.
        bool isequip = GameItemStaticDate.s_GameItemMap[itemid].EquipmentPart != 0;
        if(isequip)
        {
			type = GameItemStaticDate.s_GameItemMap[itemid].CharacterType;
			if(type == (int)Character.Saltoo)
			{
				MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.Saltoo.animCharacter.OnChangeEquipment((int)value);
			}
			else if(type == (int)Character.Shiya)
			{
				MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.Shiya.animCharacter.OnChangeEquipment((int)value);
			}
			StartCoroutine(IWaitGetWeapon(type));
        }
        else
        {
			if(type == (int)GameItemType.Hp)
			{
				key_name = "治療";
				float getValue = value * number;
				// Heals a percentage of max HP: ChangeValue 20 with number 2 gives 40, so a max HP
				// of 500 heals 200.
				getValue = (getValue / 100) * MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.CharacterStatus.fightAbi.max_hp;
				MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.OnHeal((int)getValue);
			}
			else if(type == (int)GameItemType.EquipmentAdd)
			{
				key_name = "增益";
				// Returns before the ItemType 3 notice and the log.
				return;
			}
			else if(type == (int)GameItemType.Sp)
			{
				key_name = "能量值";
                // The cast applies before the multiplication: ChangeValue 2.5 with number 3 adds
                // 2*3 = 6, not 7.
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.OnAddSpEnergy((int)value * number, false);
			}
            else if (type == (int)GameItemType.Anger)
            {
                key_name = "爆氣值";
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.OnAddAnger((int)value * number, false);
            }
			else if(type == (int)GameItemType.TimeItem)
			{
				key_name = "關卡時間";
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnAddGameTime((int)value * number);
			}
			else if(6 <= type && type <= 9)
			{
				key_name = "關鍵道具";
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnKeyItemEffect(itemid);
			}
            else if (type == (int)GameItemType.Life)
            {
                key_name = "加命道具";
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnAddGameLife(true);
            }
            else if (type == (int)GameItemType.FruitTree)
            {
                key_name = "果樹道具 (治療 + 能量值)";
				float getValue = value * number;
				getValue = (getValue / 100) * MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.CharacterStatus.fightAbi.max_hp;
				MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.OnHeal((int)getValue);
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.OnAddSpEnergy((int)value * number, false);
            }
        }
       
		if(GameItemStaticDate.s_GameItemMap[itemid].ItemType == 3)
		{
			// The use notice always carries a count of 1, whatever number was used.
			MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.UseGameItem, new MyGameItem(itemid, 1));
		}
        MyGameTools.ShowLog(string.Format("獲得並使用道具:{0}*{1} >>{2} +{3}", 
            GameItemStaticDate.s_GameItemMap[itemid].ItemName, 
            number, key_name, (int)value * number));
    }

    IEnumerator immediateUse(int item_id, int item_number = 1)
    {
        // The delay is fixed at two seconds.
        yield return new WaitForSeconds(2f);
        this.UseGameItem(item_id, item_number);
    }

	/// <summary>
	/// The first call sets the flag and waits 1 s; later calls wait until the flag clears and set it
	/// again, so the weapon pickup scenes play one after another.
	/// </summary>
	IEnumerator IWaitGetWeapon(int character)
	{
		if(m_waitGetWeapon) 
		{ 
			while(m_waitGetWeapon) 
			{ 
				yield return null; 
			} 
			m_waitGetWeapon = true;
		}
		else
		{
			m_waitGetWeapon = true;
			yield return new WaitForSeconds(1);
		}

		yield return null;
		StartCoroutine(IGetWeapon(character));
	}

	IEnumerator IGetWeapon(int character)
	{
		int chapterID = (int)PlayerSaveData.s_PlayerData.NowChapterID;

		yield return null;
		// The prefab name is built from chapter and character, so chapter 2 with character 1 gives
		// GetWeapon_2_1; the prefab is parented under the game manager control.
		GameObject go = MyGameTools.AddChild(MyGameTools.GetAsset("GetWeapon_"+chapterID+"_"+character, "Prefab"), MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.transform);
		Destroy(go, 7f);
		MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio100);

		// The object lives 7 s but the flag clears after 6 s, so a queued pickup can start while
		// this one is still showing.
		yield return new WaitForSeconds(6);
		m_waitGetWeapon = false;
	}

    public void CallServerUseItem(int item_id, int item_number, Action<bool> callback)
    {
        // The bag is touched only when a callback is given; with null, nothing is removed.
        if(callback != null)
        {
            callback(this.RemoveGameItem(item_id, item_number));
        }
    }

    /// <summary>
    /// 當商店在沒有啟動道具欄APP的情況購買道具,當道具欄APP被開啟要更新數值
    /// </summary>
    public void OnUpdateStoreItem(int item_id, int num)
    {
        //只有藥水, 特效 有特別的更新需求, 其餘都不用
        if (GameItemStaticDate.s_GameItemMap[item_id].ItemType != 5)
        {
            return;
        }

        // Sets the count outright instead of adding to it: 0 deletes the entry, and any other
        // value overwrites the count or creates an entry. It saves but raises no
        // BagChangeCallback.
        if (num == 0)
        {
            this.m_GameItemBag.Remove(item_id);
        }
        else if (this.m_GameItemBag.ContainsKey(item_id))
        {
            this.m_GameItemBag[item_id].itemNumber = num;
        }
        else
        {
            this.m_GameItemBag.Add(item_id, new MyGameItem(item_id, num));
        }
        SaveItemBag();
    }

    public void SortGameItem()
    {
    }

    public void SortEquip()
    {
    }
}

/// <summary>
/// A serializable pair of ID and count, used both in the bag dictionary and in the saved list.
/// </summary>
[System.Serializable]
public class MyGameItem
{
    public int itemID;
    public int itemNumber;

    public MyGameItem(int id, int number)
    {
        this.itemID = id;
        this.itemNumber = number;
    }
}
