/*
 * Holds stage table rows in a static map keyed by ID, filled once from CSV text.
 * GetDefaultItemList turns the "#"-separated DefaultItem cell into MyGameItem entries, keeping
 * only IDs found in GameItemStaticDate's map, and caches the result after the first read.
 */
using UnityEngine;
using System.Collections.Generic;
using Ideafixxxer.CsvParser;
using System;

// you can edit this class.
public class StageStaticData 
{	
	public int ID;
	public int Chapter;
	public int Next;
	public string Scene;
    public string Quest;
	public string Instanceaward;
    public int Storycard;
	public int BatteTalk;
	public int UnBatteTalk;
	public int FirendTalk;
	public int EnemyTalk;
	public int IsFinal;
    /// <summary>
    /// 300 survives only if the CSV has no Reciprocal column; a column that exists but has an empty
    /// cell sets it to 0.
    /// </summary>
    public int Reciprocal = 300;
	public int Player;
	public int Ally01;
	public int Ally02;
	public string VersionID;
	public int KeyItemID;
	public string BossEventType;		// 大魔王事件 Scene1##Scene2 
	public int BossEventID;				// 大魔王事件對話ID Scene1##Scene2
	public int RequireItem;
	public int Story;				// 繼續劇情
	public string DefaultItem;		// 關卡結算
    private bool isInitDefaultItemList = true;
    private List<MyGameItem> m_DefaultItemList = new List<MyGameItem>();

	// add to pool
	public static Dictionary<int, StageStaticData> s_StageMap = new Dictionary<int, StageStaticData>(); 

	public static void InitStaticData( string inDataText )
	{
        // Returns at once if the map already has entries; a duplicate ID makes Dictionary.Add
        // throw.
        if (s_StageMap.Count > 0) {
			return;
		}

		MyDataTable dataTable = new MyDataTable(inDataText);
		StageStaticData[] dataObjTable = dataTable.CreateDataObjectByTable<StageStaticData>();
		foreach (StageStaticData data in dataObjTable) {
            s_StageMap.Add(data.ID, data);
		}   
	}


    /// <summary>
    /// Reads pairs in "itemID:count" form, so "1001:2#1002:5" gives two entries if both IDs exist
    /// in the item map; unknown IDs are dropped. The item table must be loaded before the first
    /// read, because the list is cached and never rebuilt. A pair without ":" makes pair[1] throw.
    /// </summary>
    public List<MyGameItem> GetDefaultItemList
    {
        get
        {
            if (isInitDefaultItemList)
            {
                m_DefaultItemList.Clear();
                if (DefaultItem != string.Empty)
                {
                    string[] items = DefaultItem.Split(new Char[]{'#'});
                    foreach (string item in items)
                    {
                        string[] pair = item.Split(new Char[]{':'});
                        int itemID = Int32.Parse(pair[0]);      
                        int itemNumber = Int32.Parse(pair[1]);    
                        
                        if (GameItemStaticDate.s_GameItemMap.ContainsKey(itemID))
                        {
                            m_DefaultItemList.Add(new MyGameItem(itemID, itemNumber));
                        }
                    }
                }
                isInitDefaultItemList = false;
            }
            return m_DefaultItemList;
        }
    }
}
