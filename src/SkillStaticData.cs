/*
 * Describes one skill row, with damage, buff, range and trigger fields, and keeps every row in a
 * static map keyed by ID, filled once from CSV text. A second constructor builds a skill directly
 * in code from positional values. Helper properties read the integer flag columns, map the
 * Animation name to an animType value, and decode the "#"-separated SkillTrigger cell into a
 * SkillTriggerPack.
 */
using UnityEngine;
using System.Collections.Generic;
using Ideafixxxer.CsvParser;


// you can edit this class.
public class SkillStaticData
{   
    /// <summary>
    /// none is another name for common, so both equal 0.
    /// </summary>
    public enum SkillTriggerType
    {
        common          = 0,
        none            = common,
        hitCount        = 1,        // 擊中幾次時發動
        attackerHalfHp        = 2,        // 攻擊者血量低於
        deffenderHalfHp       = 3,        // 受擊者血量低於
        afterSkill      = 4,        // 技能發動後
        spEvent         = 5,        // 劇情事件
    }

    /// <summary>
    /// Result of GetSkillTrigger: the trigger kind plus two numbers taken from the trigger cell.
    /// </summary>
    public struct SkillTriggerPack
    {
        public SkillTriggerType type;
        public int keyID;
        public int count;

        public SkillTriggerPack(SkillTriggerType t,int id=0 ,int value=0 )
        {
            type = t;
            keyID = id;
            count = value;
        }
    }

    public int ID;
    public int SkillNameID;
    public string SkillName;
    public string SkillPicture;
    public string Animation;
    public string SkillEffect;
    public string FX;
    public string SkillDescription;
    public float  CD;
    public int Repulse;     // 震退(0/1)
    public float Force;     // 震退力道

    public int Collision;   //與障礙物碰撞(0/1)

    public float SkillDamage;   // 傷害
    public float SkillDamage2;  // 傷害2

    public int SkillType;   // 技能效果(GameDef.cs)
    public int BuffEffect;  //      Debuff類型
    public float BuffTime;  //      效果持續
    public float ChangeValue;   //  效果數值1
    public float ChangePercent;   //效果數值2
    public float Chance;    //效果發動機率
    // Valid
    public int ValidType;  // 効果範囲(0-1 周期性 2-1 一次性) 
    public float MoveSpeed;  // 移動速度
    public float Distance;  // 飛行距離
    public float Radius;    // 碰撞半徑 
    public float Angle;     // 碰撞角度

    public int Area;        // 軌跡(1.直線 2.範圍)
    public int SkillTarget;     // 目標(1.敵人 2.友軍 3.緯度 4.自身)
    public float ValidTime;    // 效果時間
    public int ValidCount;      // 效果次數

    public int CostPower;   // 怒氣消耗

    // 技能發動 相關
    public string SkillTrigger;  // 技能0: 沒特殊- 1: 使用者  - 2: 接受者- 3: 技能後
    public int Priority;        // 移動優先順序，大贏小
    public int LimitCount;      // 連發限制-可發動次數(0:無-1:發生RAND 2,3,4:設定次數)
    public float HurtAnimation; // 挨打

    /// <summary>
    /// SkillAnimation accepts only these names; any other Animation value falls back to Idle.
    /// </summary>
    private animType[] m_skillAnimList = new animType[]{
        animType.Attack01,
        animType.Attack02,
        animType.Skill01,
        animType.Skill02,
        animType.Skill03,
        animType.Skill04,
        animType.Skill05,    
    };

    /// <summary>
    /// A wider list used by GetAnimationID, which also covers the idle, hurt, injure and die
    /// states.
    /// </summary>
    private animType[] m_allAnimList = new animType[]{
        animType.Idle,
        animType.Attack01,
        animType.Attack02,
        animType.Hurt,        
        
        animType.Skill01,
        animType.Skill02,
        animType.Skill03,
        animType.Skill04,
        animType.Skill05,       

        animType.Injure,
        animType.Die,
    };


    /// <summary>
    /// The parameterless constructor is required by MyDataTable's new() constraint.
    /// </summary>
    public SkillStaticData()
    { 
    }

    /// <summary>
    /// Assigns only the fields listed in the body; MoveSpeed, Collision, SkillTrigger and the
    /// remaining fields keep their defaults. bTrigger is stored in Chance.
    /// </summary>
    public SkillStaticData(int id,string name,string anim,string effect,float cd,int repulse,float force,
                           float dmg,float dmg2,int type,int target,int vType,float vTime,int vCount,
                           float dist,float r,float angle,int range,int cost,int bType=0,float bTrigger = 0f,float bTime=0f,float bValue = 0f,float bPct=0f
                            ,float cTime=0f,string cAnim = "",string cEffect = ""
        )
    {
        ID = id;
        SkillName = name;      
        Animation = anim;   
        SkillEffect = effect;

        CD = cd;
        Repulse = repulse;
        Force = force;

        SkillDamage = dmg;     // 傷害
        SkillDamage2 = dmg2;  // 傷害2

        SkillType = type;   // 技能效果(GameDef.cs)
        SkillTarget = target;     // 目標(1.敵人 2.友軍 3.緯度 4.自身)
       
        ValidType = vType;  // 効果範囲(0-1 周期性 2-1 一次性) 
        ValidTime = vTime;    // 效果時間
        ValidCount = vCount;      // 效果次數

        Distance = dist;  // 飛行距離
        Radius = r;    // 碰撞半徑 
        Angle = angle;     // 碰撞角度

        Area = range;        // 軌跡(1.直線 2.範圍)

        CostPower = cost;   // 怒氣消耗

        BuffEffect = bType;  //      Debuff類型
        Chance = bTrigger;    //效果發動機率
        BuffTime = bTime;  //      效果持續
        ChangeValue = bValue;   //  效果數值1
        ChangePercent = bPct;   //效果數值2
    }

	// add to pool
	public static Dictionary<int, SkillStaticData> s_SkillMap = new Dictionary<int, SkillStaticData>(); 

	public static void InitStaticData( string inDataText )
	{
        // Returns at once if the map already has entries; a duplicate ID makes Dictionary.Add
        // throw.
        if (s_SkillMap.Count > 0) {
			return;
		}

		MyDataTable dataTable = new MyDataTable( inDataText );
		SkillStaticData[] dataObjTable = dataTable.CreateDataObjectByTable<SkillStaticData>();
		foreach (SkillStaticData data in dataObjTable) {
            s_SkillMap.Add(data.ID, data);
		}   
	}

    /// <summary>
    /// Only 2 marks an area skill; 1 or any other value reads false.
    /// </summary>
    public bool IsAreaSkill {
        get { return Area == 2; }
    }

    /// <summary>
    /// Only 1 counts as true; 0 or any other value reads false, and IsCollision below follows the
    /// same rule.
    /// </summary>
    public bool IsRepulse {
        get { return Repulse == 1; }
    }

    public bool IsCollision {
        get { return Collision == 1; }
    }

    /// <summary>
    /// Matches Animation against enum names by exact, case-sensitive comparison. "Skill03" returns
    /// animType.Skill03, while "Idle" or an unknown name returns Idle.
    /// </summary>
    public animType SkillAnimation
    {
        get
        {
            foreach (var item in m_skillAnimList)
            {
                if (Animation == item.ToString())
                {
                    return item;
                }
            }
            return animType.Idle;
        }
    }

    /// <summary>
    /// Uses the same name match as SkillAnimation, but over m_allAnimList, and also falls back to
    /// Idle.
    /// </summary>
    private animType GetAnimationID(string animName)
    {
        foreach (var item in m_allAnimList)
        {
            if (animName == item.ToString())
            {
                return item;
            }
        }
        return animType.Idle;
    }



    /// <summary>
    /// The cell holds "type#keyID#count", where the last two parts are optional and default to 0;
    /// an empty cell or "0" means no special trigger.
    /// </summary>
    public SkillTriggerPack GetSkillTrigger()
    {
        if (SkillTrigger == string.Empty || SkillTrigger == "0")
        {
            return new SkillTriggerPack(SkillTriggerType.common);
        }
        string[] spTriggerParams = SkillTrigger.Split(new char[]{'#'});
        // A non-numeric part makes int.Parse throw.
        int triggerType = int.Parse(spTriggerParams[0]);
        int keyID = spTriggerParams.Length<=1? 0:int.Parse(spTriggerParams[1]);
        int count = spTriggerParams.Length<=2? 0:int.Parse(spTriggerParams[2]);

        // The cell's type codes differ from the enum values. Code 4 gives hitCount (1), while
        // codes 1, 2 and 3 give attackerHalfHp, deffenderHalfHp and afterSkill. For "1#0#30", the
        // result is attackerHalfHp with keyID 0 and count 30.
        if(triggerType == 4)
        {
            return new SkillTriggerPack(SkillTriggerType.hitCount,keyID,count);
        }

        if(triggerType == 1)
        {
            return new SkillTriggerPack(SkillTriggerType.attackerHalfHp,keyID,count);
        }

        if(triggerType == 2)
        {
            return new SkillTriggerPack(SkillTriggerType.deffenderHalfHp,keyID,count);
        }

        if(triggerType == 3)
        {
            return new SkillTriggerPack(SkillTriggerType.afterSkill,keyID,count);
        }

        // Codes 5 and 6 both give spEvent with a fixed keyID and count 0, ignoring the cell's
        // other parts.
        if(triggerType == 5)
        {
            return new SkillTriggerPack(SkillTriggerType.spEvent,9999001);
        }

        if(triggerType == 6)
        {
            return new SkillTriggerPack(SkillTriggerType.spEvent,9999002);
        }

        // Any other code falls back to common with zero values.
        return new SkillTriggerPack(SkillTriggerType.common,0,0);
    }



}
