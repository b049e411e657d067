/*
 * Holds one ability table row per instance and keeps every parsed row in a static map keyed by ID.
 * InitStaticData fills the map once through MyDataTable. The two skill-list properties turn
 * "#"-separated cells into integer lists on first read and cache them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ideafixxxer.CsvParser;

// you can edit this class.
public class AbilityStaticData
{	
	public int ID;
	public string Name;
	public string ModPath;
	public string Mod;
	public string Skilllist;
	public int PhysicalAttack;
	public int PhysicalDefend;
	public int MagicAttack;
	public int MagicDefend;
	public int HP;
    public float HitRate;
    public float DuckRate;
    public float CriticalRate;
    public float DamageBouns;
    public float IdleTime;
	public string Item;
	public string Chance;
    public string EmergeFX;
    public int NormalAttack;
    public string Default;

    /// <summary>
    /// True until GetSkillList first parses Skilllist; after that, the cached list is returned
    /// without reading the field again.
    /// </summary>
    private bool isInitSkillList = true;
    private List<int> m_SkillList = new List<int>(); 

    private bool isInitDefaultSkillList = true;
    private List<int> m_DefaultSkillList = new List<int>(); 

	// add to pool
	public static Dictionary<int, AbilityStaticData> s_AbilityMap = new Dictionary<int, AbilityStaticData>(); 

	/// <summary>
	/// Runs only while the map is empty, so a second call is ignored until s_AbilityMap is cleared.
	/// A repeated ID makes Dictionary.Add throw, and the remaining rows are not loaded.
	/// </summary>
	public static void InitStaticData( string inDataText )
	{
        if (s_AbilityMap.Count > 0) {
			return;
		}

		MyDataTable dataTable = new MyDataTable( inDataText );
		AbilityStaticData[] dataObjTable = dataTable.CreateDataObjectByTable<AbilityStaticData>();
		foreach (AbilityStaticData data in dataObjTable) {
            s_AbilityMap.Add(data.ID, data);
		}   
	}

    public List<int> GetSkillList
    {
        get
        {
            if (isInitSkillList)
            {
                m_SkillList.Clear();
                // An empty cell or "0" means no skills; otherwise "101#102" yields [101, 102]. A
                // non-numeric part makes Int32.Parse throw.
                if (!String.IsNullOrEmpty(Skilllist) && Skilllist != "0")
                {
                    string[] items = Skilllist.Split(new Char[]{'#'});
                    foreach (string item in items)
                    {
                        m_SkillList.Add(Int32.Parse(item));
                    }
                }
                isInitSkillList = false;
            }
            // The cached list object itself is returned, so a caller's changes to it persist for
            // later reads.
            return m_SkillList;
        }
    }

    public List<int> GetDefaultSkillList
    {
        get
        {
            if (isInitDefaultSkillList)
            {
                m_DefaultSkillList.Clear();
                // Only an empty string counts as no skills here; unlike Skilllist, a "0" cell
                // parses to [0].
                if (Default != string.Empty)
                {
                    string[] items = Default.Split(new Char[]{'#'});
                    foreach (string item in items)
                    {
                        m_DefaultSkillList.Add(Int32.Parse(item));
                    }
                }
                isInitDefaultSkillList = false;
            }
            return m_DefaultSkillList;
        }
    }


}
