using UnityEngine;

/// <summary>
/// 遊戲內可存取的角色狀態。
/// </summary>
public class CharacterStatus
{
    private string ch_identity;
    public string nickname;
    public int exp;
    public int lv;
    public GameFaction faction;
    public CharacterSpecies species;
    public CharacterJob job;
    public int jobExp;
    public BasicAbility basicAbi;
    public AbilityStatus fightAbi;
    public TypeAbility typeAbi;
    public int attackID;
    /// <summary>
    /// This constructor leaves every ability object null.
    /// </summary>
    public CharacterStatus()
    {

    }
    /// <summary>
    /// Sets job to none and creates empty ability objects. nickname and lv keep their defaults.
    /// </summary>
    public CharacterStatus(GameFaction ftn, CharacterSpecies spc)
    {
        faction = ftn;
        species = spc;
        job = CharacterJob.none;
        basicAbi = new BasicAbility();
        fightAbi = new AbilityStatus();
        typeAbi = new TypeAbility();
    }
    public CharacterStatus(string name, GameFaction ftn, CharacterSpecies spc, CharacterJob job,
        BasicAbility ba, AbilityStatus abs, TypeAbility ta, int attack)
    {
        nickname = name;
        faction = ftn;
        species = spc;
        this.job = job;
        basicAbi = ba;
        fightAbi = abs;
        typeAbi = ta;
        attackID = attack;
    }
    /// <summary>
    /// 增加角色經驗值
    /// </summary>
    /// <param name="exp"></param>
    public void OnAddExp(int exp)
    {
        //這個程序先執行，才能判斷有沒有升級，最後再把等級存進去。
        lv = CheckLevelUp(exp);
        // exp is added only after CheckLevelUp, which reads the old exp plus addExp.
        this.exp += exp;
    }
    /// <summary>
    /// 判斷LV幾
    /// </summary>
    /// <param name="addExp"></param>
    /// <returns></returns>
    private int CheckLevelUp(int addExp)
    {
        // The threshold is 250 × lv. At lv 0 the threshold is 0, so any positive total levels up
        // at least once.
        int expMax = 250 * (lv); //等級1升2，需要250
        int plusLv = 0;
        //當大於 expMax，就等級增加 
        while (exp + addExp > expMax)
        {
            plusLv += 1;
            expMax = 250 * (lv + plusLv);
        }
        return lv + plusLv;
    }
    /// <summary>
    /// 取得是否為角色的身份
    /// </summary>
    /// <param name="name">角色名稱</param>
    public static string GetCharacterIdentity(string name)
    {
        // Checks are in order and use substrings, so the first matching name wins.
        if (name.Contains("薩爾圖"))
        {
            return "saltoo";
        }
        else if (name.Contains("穆恩"))
        {
            return "moon";
        }
        else if (name.Contains("頌雅"))
        {
            return "shiya";
        }
        else
            return string.Empty;
    }
}
/// <summary>
/// 敵人角色狀態
/// </summary>
public class EnemyStatus
{
    public int enemy_id;
    /// <summary>
    /// 暱稱
    /// </summary>
    public string nickname;
    public int lv;
    /// <summary>
    /// 種族，如：獸人，人類，食人魔，亡靈
    /// </summary>
    public EnemyType type;
    /// <summary>
    /// 基礎能力
    /// </summary>
    public BasicAbility basicAbi;
    /// <summary> 
    /// 戰鬥屬性
    /// </summary>
    public AbilityStatus fightAbi;
    /// <summary>
    /// 屬性抗性
    /// </summary>
    public TypeAbility typeAbi;
    public GameFaction faction = GameFaction.Anti;
    /// <summary>
    /// 攻擊ID。
    /// </summary>
    public int attackID;
    public EnemyStatus(int enemy_id, string name, EnemyType tp, BasicAbility ba, AbilityStatus abs, TypeAbility ta, int attack)
    {
        nickname = name;
        type = tp;
        basicAbi = ba;
        fightAbi = abs;
        typeAbi = ta;
        this.enemy_id = enemy_id;
        attackID = attack;
    }
}
/// <summary>
/// 基礎能力
/// </summary>
public class BasicAbility
{
    /// <summary>
    /// 力量: 影響物理傷害
    /// </summary>
    public int SRT;
    /// <summary>
    /// 體力: 影響HP、HP回復
    /// </summary>
    public int CON;
    /// <summary>
    /// 敏捷: 影響物理命中、迴避、暴擊、移動速度
    /// </summary>
    public int DEX;
    /// <summary>
    /// 智力: 影響魔法傷害、魔法命中、爆氣時間
    /// </summary>
    public int WIS;
    public BasicAbility()
    {
    }
    public BasicAbility(int s, int c, int d, int w)
    {
        SRT = s;
        CON = c;
        DEX = d;
        WIS = w;
    }
}
/// <summary>
/// 戰鬥屬性
/// </summary>
public class AbilityStatus
{
    /// <summary>
    /// 最大生命值。
    /// </summary>
    private int origin_max_hp;
    private float origin_atk_rng;
    /// <summary>
    /// 生命值
    /// </summary>
    public int hp;
    /// <summary>
    /// 攻擊力
    /// </summary>
    public int atk;
    /// <summary>
    /// 防禦力
    /// </summary>
    public int def;
    /// <summary>
    /// 魔法攻擊力
    /// </summary>
    public int matk;
    /// <summary>
    /// 魔法防禦力
    /// </summary>
    public int mdef;
    /// <summary>
    /// 基礎速度
    /// </summary>
    public float spd;
    /// <summary>
    /// 命中率
    /// </summary>
    public float hit_rate;
    /// <summary>
    /// 迴避率
    /// </summary>
    public float avd_rate;
    /// <summary>
    /// 暴擊率
    /// </summary>
    public float cri_rate;
    /// <summary>
    /// 傷害增益
    /// </summary>
    public float dmg_buff;
    /// <summary>
    /// 傷害減免
    /// </summary>
    public float abs_dmg;
    /// <summary>
    /// 反擊
    /// </summary>
    public bool isAnitDamage = false;
    /// <summary>
    /// 免暈
    /// </summary>
    public bool isAntiRepulse = false;
    /// <summary>
    /// 免吸收
    /// </summary>
    public bool isAntiAbsDmg = false;
    /// <summary>
    /// 第二生命
    /// </summary>
    public bool is2ndHp = false;
    /// <summary>
    /// 第二生命總量。
    /// </summary>
    public int max_hp_2nd = 0;
    /// <summary>
    /// 第二生命值。
    /// </summary>
    public int hp_2nd = 0;
    /// <summary>
    /// 物理傷害免傷
    /// </summary>
    public float antiPhDmg_rate = 0f;
    /// <summary>
    /// 是否特效持續性技能。
    /// 特效持續性技能是指施放後，發送到WorkingCharacter就完成的技能
    /// </summary>
    public bool isSpContinueSkill = false;
    /// <summary>
    /// 水防禦
    /// </summary>
    public bool isWaterDeffence = false;
    /// <summary>
    /// 水防禦使用次數。
    /// </summary>
    private int waterDefCount = 0;
    /// <summary>
    /// 最後一擊
    /// </summary>
    public bool isFinalAttack = false;
    public bool isSpExtraDmg = false;
    /// <summary>
    /// 最大生命值。
    /// </summary>
    public int max_hp
    {
        // Reading applies the plus rate. For example, base 1000 with a rate of 0.2 gives 1200,
        // cast down to int.
        get { return (int)(origin_max_hp * (1 + max_hp_plus_rate)); }
        set { origin_max_hp = value; }
    }
    /// <summary>
    /// 技能攻擊射程
    /// </summary>
    public float atk_rng
    {
        // Reading includes the bonus, while writing sets only the base. So assigning atk_rng a
        // value that was read from it adds the bonus into the base again.
        get { return origin_atk_rng + atk_rng_plus; }
        set { origin_atk_rng = value; }
    }
    /// <summary>
    /// 使用Buff
    /// </summary>
    public BuffContinue Buff;
    /// <summary>
    /// 最大生命值加成。
    /// </summary>
    private float max_hp_plus_rate = 0;
    /// <summary>
    /// 攻擊射程加成。
    /// </summary>
    private float atk_rng_plus = 0;
    public AbilityStatus()
    {
    }
    public AbilityStatus(int hp, int atk, int def,
        int matk, int mdef, float spd, float hit_rate,
        float avd_rate, float cri_rate, float dmg_buff,
        float abs_dmg, float atk_rng)
    {
        this.max_hp = hp;
        this.hp = hp;
        this.atk = atk;
        this.def = def;
        this.matk = matk;
        this.mdef = mdef;
        this.spd = spd;
        this.hit_rate = hit_rate;
        this.avd_rate = avd_rate;
        this.cri_rate = cri_rate;
        this.dmg_buff = dmg_buff;
        this.abs_dmg = abs_dmg;
        this.atk_rng = atk_rng;
    }
    /// <summary>
    /// Buff增益增加傷害值
    /// </summary>
    public AbilityStatus addBuff(AbilityStatus a)
    {
        // Returns a new object and leaves both inputs unchanged. The special flags, the second
        // life and Buff are not carried over; hp becomes both max_hp and hp.
        return new AbilityStatus(hp + a.hp, atk + a.atk, def + a.def,
            matk + a.matk, mdef + a.mdef, spd + a.spd, hit_rate + a.hit_rate,
            avd_rate + a.avd_rate, cri_rate + a.cri_rate, dmg_buff + a.dmg_buff,
            abs_dmg + a.abs_dmg, atk_rng + a.atk_rng);
    }
    /// <summary>
    /// 增加特效能力
    /// </summary>
    /// <param name="type"></param>
    public void addSpAbiblty(SpAbilityType type)
    {
        if (type == SpAbilityType.AntiDamage)
        {
            isAnitDamage = true;
        }
        else if (type == SpAbilityType.AntiRepulse)
        {
            isAntiRepulse = true;
        }
        else if (type == SpAbilityType.AntiDizzy)
        {
            // Requires Buff to be assigned first, as WaterDeffence does too.
            Buff.BIDizzy = true;
        }
        else if (type == SpAbilityType.AntiPhDmg20)
        {
            antiPhDmg_rate = .2f;
        }
        else if (type == SpAbilityType.AntiPhDmg30)
        {
            antiPhDmg_rate = .3f;
        }
        else if (type == SpAbilityType.Hp2ndDeffence)
        {
            is2ndHp = true;
            max_hp_2nd = 800;
            hp_2nd = 800;
        }
        else if (type == SpAbilityType.SpContinueSkill)
        {
            isSpContinueSkill = true;
        }
        else if (type == SpAbilityType.WaterDeffence)
        {
            isWaterDeffence = true;
            waterDefCount = 3;
            Buff.OnSetWaterShield(waterDefCount);
        }
        else if (type == SpAbilityType.FinalAttack)
        {
            isFinalAttack = true;
        }
    }
    /// <summary>
    /// 取得第二生命的傷害值。
    /// </summary>
    /// <param name="prev_dmg"></param>
    /// <returns></returns>
    public int GetDmgIn2ndHp(float prev_dmg)
    {
        int used_hp = 0;
        // Example: with hp_2nd 800 and a hit of 1000, 800 is used and the second life ends. With a
        // hit of 300, 300 is used and 500 remains.
        if (hp_2nd - prev_dmg < 0)
        {
            used_hp = hp_2nd;
        }
        else
        {
            used_hp = (int)prev_dmg;
        }
        hp_2nd -= used_hp;
        if (hp_2nd <= 0)
        {
            is2ndHp = false;
        }
        return used_hp;
    }
    /// <summary>
    /// 恢復第二生命。
    /// </summary>
    /// <param name="value"></param>
    public void OnRecoverIn2ndHp(int value)
    {
        // Recovery is applied only while is2ndHp is true, and is capped at max_hp_2nd.
        if (!is2ndHp)
            return;

        hp_2nd += value;
        if (hp_2nd > max_hp_2nd)
            hp_2nd = max_hp_2nd;
    }
    /// <summary>
    /// 使用水防禦罩回傳是否成功
    /// </summary>
    /// <returns></returns>
    public bool OnUseWaterDeffence()
    {
        // Starting from 3 charges, the calls return true three times, with 2, 1 and 0 left. The
        // fourth call drops the count to −1, turns the shield off and returns false.
        waterDefCount -= 1;
        if (waterDefCount < 0)
        {
            isWaterDeffence = false;
            return false;
        }
        Buff.OnSetWaterShield(waterDefCount);
        UnityEngine.Debug.Log("水防禦罩抵擋一次攻擊");
        return true;
    }
    /// <summary>
    /// 修改 Max HP
    /// </summary>
    /// <param name="plus_rate">數值從 0~1</param>
    public void OnModifyMaxHp(float plus_rate)
    {
        max_hp_plus_rate = plus_rate;
        // Clamps current hp so that a lower rate never leaves hp above the new maximum.
        if (hp > max_hp)
            hp = max_hp;
    }
    /// <summary>
    /// 修改技能攻擊射程
    /// </summary>
    /// <param name="plus">增加射程</param>
    public void OnModifyAtkRng(float plus)
    {
        atk_rng_plus = plus;
    }
    /// <summary>
    /// 修改角色速度
    /// </summary>
    public void OnModifySpeed(int value)
    {
        // Reducing SlowPercent speeds the character up, so a positive value makes it faster.
        Buff.SlowPercent -= value;
        Buff.OnSetSpeed();
    }
}
/// <summary>
/// 屬性: 地，水(冰)，火，風(電)。
/// </summary>
public class TypeAbility
{
    public int ground;
    public int water;
    public int fire;
    public int wind;
    public TypeAbility()
    {

    }
    public TypeAbility(int g, int wt, int f, int wd)
    {
        ground = g;
        water = wt;
        fire = f;
        wind = wd;
    }
    /// <summary>
    /// 增益
    /// </summary>
    public TypeAbility addBuff(TypeAbility t)
    {
        return new TypeAbility(ground + t.ground,
            water + t.water, fire + t.fire, wind + t.wind);
    }
}
