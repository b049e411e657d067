/*
 * Declares shared enums and two small interfaces in the global namespace, with no logic of their
 * own. Unless a member is given a value, each enum numbers its members from zero in declaration
 * order. Unity stores serialized enum fields by that number, so adding, removing or reordering
 * members changes what saved scenes and prefabs read back. Several enums give a second name to an
 * existing member; the two names share one number, so ToString on that value may print either
 * name.
 */
using UnityEngine;

public enum ACTION_TYPE
{
    ANIM_SEQUENCE,
    BREAK,
}
/// <summary>
/// Values run from Idle 0 to Pause 12, and the comma-led entries continue the count, so Injure is
/// 7. The names overlap animType's but the numbers do not (Hurt is 5 here and 1 there), so
/// converting between the two must go by name.
/// </summary>
public enum AIstate
{
    Idle,
    Walk,

    Chase,
    NmlAttack,
    SkillAttack,

    Hurt,
    Die
    , Injure
    , Sprint
    , KeepAway
    , JumpKeepAway
    , Facing
    , Pause


}

/// <summary>
/// Player is an alias of Play, so both are 0, and the distinct values run from Play 0 to Shiya2 7.
/// </summary>
public enum AffectObject
{
    Play, Enemy, All, Saltoo1, Shiya1, Moon, Saltoo2, Shiya2, Player = Play
}

public enum AlphaEffect
{
    FadeIn,
    FadeOut,
}

public enum AnimatePerOptions
{
    LETTER,
    WORD,
    LINE,
}

public enum AnimationTime
{
    GAME_TIME,
    REAL_TIME,
}
/// <summary>
/// Player shares the value 0 with player, so either name matches the same value.
/// </summary>
public enum AttackerType
{
    player,
    Enemy,
    Player = player,
}

public enum BirthType
{
    Single,
    RandomSingle,
    RandomMulti
}

public enum BossTrigger
{
    None, Item, Quest, Monster
}

public enum BuildPlatform
{
    WebPlayer,
    Standalones,
    IOS,
    Android,
    WP8,
    WebGL,
    WinStoreApp
}

/// <summary>
/// none is last at 6, so a field left at its default holds the first job rather than none.
/// </summary>
public enum CharacterJob
{
    鐵匠師, 馴獸師, 藥水師, 祈福師, 採礦師, 佈陣師, none
}
public enum CharacterSpecies
{
    Orcs,
    Elf,
    Human
}

public enum DirectionTip
{
    Disable, L, R, T
}

public enum DistanceType
{
    Long, Medium, Close
}

/// <summary>
/// Linear is 0, then ten families follow, each in Out, In, InOut, OutIn order, so QuadEaseOut is 1
/// and BackEaseOutIn is 40.
/// </summary>
public enum EasingEquation
{
    Linear,
    QuadEaseOut,
    QuadEaseIn,
    QuadEaseInOut,
    QuadEaseOutIn,
    ExpoEaseOut,
    ExpoEaseIn,
    ExpoEaseInOut,
    ExpoEaseOutIn,
    CubicEaseOut,
    CubicEaseIn,
    CubicEaseInOut,
    CubicEaseOutIn,
    QuartEaseOut,
    QuartEaseIn,
    QuartEaseInOut,
    QuartEaseOutIn,
    QuintEaseOut,
    QuintEaseIn,
    QuintEaseInOut,
    QuintEaseOutIn,
    CircEaseOut,
    CircEaseIn,
    CircEaseInOut,
    CircEaseOutIn,
    SineEaseOut,
    SineEaseIn,
    SineEaseInOut,
    SineEaseOutIn,
    ElasticEaseOut,
    ElasticEaseIn,
    ElasticEaseInOut,
    ElasticEaseOutIn,
    BounceEaseOut,
    BounceEaseIn,
    BounceEaseInOut,
    BounceEaseOutIn,
    BackEaseOut,
    BackEaseIn,
    BackEaseInOut,
    BackEaseOutIn
}

public enum EnemyType
{
    Mob, Boss, Object, Trap
}

public enum FXPosition
{ Default, Buff, Weapon, Hurt, Head, Left, Right, SkillWeapon, SkillHurt }

public enum FadeInOutStatus
{ In, Out, InOut, In_OutAfterCollision, InAfterCollision, OutAfterCollision, InOutAfterCollision }
public enum GameFaction
{ Ours, Anti, None }
public enum LETTER_ANIMATION_STATE
{ PLAYING, STOPPED, WAITING }
public interface IFBSociety
{
    void fbLogin(bool success, string id);
}
/// <summary>
/// Exposes the WeaponMove held in MasterWeapon, a moving flag and a target position, together with
/// start and end calls for a move.
/// </summary>
public interface IWeeponMoveMode
{
    WeaponMove MasterWeapon { get; set; }
    bool isMove { get; set; }
    Vector3 targetPos { get; set; }
    void StartMove(WeaponMove Move);
    void EndMove();
}

/// <summary>
/// CUSTOM sits at 7, between the letter options and the word options; FIRST_WORD through NTH_LINE
/// take 8 to 13.
/// </summary>
public enum LETTERS_TO_ANIMATE
{
    ALL_LETTERS,
    FIRST_LETTER,
    FIRST_LETTER_WORDS,
    FIRST_LETTER_LINES,
    LAST_LETTER,
    LAST_LETTER_WORDS,
    LAST_LETTER_LINES,
    CUSTOM,
    FIRST_WORD,
    LAST_WORD,
    NTH_WORD,
    FIRST_LINE,
    LAST_LINE,
    NTH_LINE,

}

public enum LOOP_TYPE
{
    LOOP,
    LOOP_REVERSE
}

public enum MonsterType
{
    追蹤型_主動, 守護型_條件被動, 定點怪_被動, 巡邏怪_主動, 靜態物件_不攻擊, 不消失靜態物件_不攻擊, Boss_主動, 攻擊型_陷阱, 異常狀態_陷阱, 巡邏怪_不攻擊, 仇恨定點巡邏怪_主動,
}

/// <summary>
/// WeaponCreate and NormalStart both alias CreateWeapon, so all three are 0. WeaponStart is 1 and
/// UnFacing is 3.
/// </summary>
public enum MultiAttackTriggerType
{ CreateWeapon, WeaponStart, Facing, UnFacing, WeaponCreate = CreateWeapon, NormalStart = CreateWeapon }

/// <summary>
/// A value is its position in this list, not the digits in its name: Music_014 is 3 and Music_001
/// is 5.
/// </summary>
public enum MyBGM
{
    None, Destiny_Boss_BGM, Destiny_Menu_BGM, Music_014, Destiny_Main_BGM, Music_001, Music_002, Music_004, Music_006, Music_007, Music_008, Music_011
}

/// <summary>
/// Values follow list position, not name digits: Audio001 is 1, Audio001_2 is 2, and Audio099
/// follows Audio031. Only appending at the end keeps stored values unchanged.
/// </summary>
public enum MyEffectSound
{
    None, Audio001, Audio001_2, Audio002, Audio002_2, Audio003, Audio003_2, Audio004, Audio004_2, Audio005, Audio005_2, Audio006, Audio006_2, Audio006_5, Audio006_6, Audio006_7, Audio006_8, Audio007, Audio008, Audio009, Audio010, Audio011, Audio012, Audio013, Audio014, Audio015, Audio016, Audio017, Audio018, Audio019, Audio020, Audio022, Audio023, Audio024, Audio025, Audio026, Audio027, Audio027_2, Audio028, Audio028_2, Audio029, Audio029_2, Audio030, Audio031, Audio099, Audio100, Audio032, Audio032_2, Audio033, Audio033_2, Audio034, Audio034_2, Audio035, Audio036, Audio078, Audio078_2, Audio080, Audio101, Audio101_2, Audio102, Audio103, Audio103_2, Audio104, Audio104_2, Audio105, Audio106, Audio107, Audio131, Audio201, Audio087, Audio088, Audio089, Audio069, Audio070, Audio063, Audio063_2, Audio066, Audio067, Audio067_2, Audio064, Audio064_2, Audio065, Audio065_2, Audio042, Audio045, Audio046, Audio043, Audio043_2, Audio044, Audio044_2, Audio071, Audio037, Audio037_2, Audio040, Audio041, Audio038, Audio038_2, Audio039, Audio039_2, Audio068, Audio207, Audio202, Audio203, Audio204, Audio204_2, Audio205, Audio206, Audio208, Audio209, Audio210, Audio211, Audio212, Audio213, Audio214, Audio301, Audio302, Audio303, Audio304, Audio305, Audio306, Audio307, Audio308, Audio309, Audio309_2, Audio310, Audio310_2, Audio311, Audio311_2, Audio312, Audio312_2, Audio313, Audio090, Audio090_2, Audio091, Audio092, Audio093, Audio093_2, Audio094, Audio095, Audio095_2, Audio073, Audio074, Audio075, Audio076, Audio077, Audio047, Audio048, Audio049, Audio060, Audio050, Audio051, Audio052, Audio052_2, Audio053, Audio053_2, Audio054, Audio054_2, Audio055, Audio055_2, Audio056, Audio057, Audio057_2, Audio058, Audio059, AudioUI001, AudioUI002, Music_005
}

/// <summary>
/// Continuous aliases CloserThick, so both are 0.
/// </summary>
public enum MyFogControlType { CloserThick, CloseOtherFog, FogFadeOut, FogFadeIn, OpenOtherFog, Continuous = CloserThick }

[System.Serializable]
public enum MyGameEventType
{
    EnemyDead, GameItemAdd, UseGameItem
}

public enum MyGameTriggerMode
{ Trigger, MonsterEmitterClear, DramaTrigger }

public enum MyLanguage
{ English, TraditionalChinese, SimplifiedChinese, Portuguese, Spanish, French, Italian, German }
/// <summary>
/// CloserLight aliases CloserThick at 0, and SetColorAndIntensity is the last distinct value, 8.
/// </summary>
public enum MyLightControlType
{ CloserThick, CloseOtherLightControl, OpenOtherLightControl, CloseLight, OpenLightn, SetShadow, CloserThickShadowStrength, CloserColorAndIntensity, SetColorAndIntensity, CloserLight = CloserThick }
/// <summary>
/// none is last at 6, so a field left at its default holds S120001.
/// </summary>
public enum MyStageType
{
    S120001, S120002, S120003, S120004, S120005, S120006, none
}

[System.Serializable]
public enum MyTriggerEventType
{
    KeyItemTrigger, SetBossCamera, To2ndScene, BubbleTalk, HeadPortraitTalk, DirectionTip, SetUserName, BossAnimEvent, EnterRoom, StopMoon, OpenObject, TriggerAnimtor, OpenMagicScroll, FreeTrialEnd, ShiyaAppearance, AddLifeItem, PhantomMonster, ChangeRole, SetCameraOffsetAndRot, CallFunction
}
public enum ON_FINISH_ACTION
{
    NONE,
    DISABLE_OBJECT,
    DESTROY_OBJECT,
    RESET_ANIMATION,
}

public enum RandomMoveCoordinates
{ None, XY, XZ, YZ, XYZ }
public enum RFX4_ShaderProperties { _TintColor, _Cutoff, _Color, _EmissionColor, _MaskPow, _Cutout, _Speed, _BumpAmt }
public enum RFX4_TextureShaderProperties { _MainTex, _DistortTex, _Mask, _Cutout, _CutoutTex, _Bump, _BumpTex, _EmissionTex }

/// <summary>
/// ReleaseServer aliases OfficialServer, so both are 0.
/// </summary>
public enum ServerMode
{
    OfficialServer, TestServer, DevelopmenServer, ReleaseServer = OfficialServer
}

public enum SpAbilityType
{
    none, AntiDamage, AntiRepulse, AntiPhDmg20, AntiPhDmg30, AntiDizzy, Hp2ndDeffence, SpContinueSkill, WaterDeffence, FinalAttack
}
public enum StereoState
{ Interlace, ReversedInterlace, SideBySide, ReversedSideBySide, TopBottom, ReversedTopBottom, Anaglyph }
/// <summary>
/// The values are set explicitly from 0 to 3 and match their positions.
/// </summary>
public enum TalkType
{ StoryCard = 0, Book = 1, HeadPortrait = 2, Bubble = 3 }
public enum TaskTableType
{ finished, unfinished }
public enum TextDisplayAxis
{
    HORIZONTAL,
    VERTICAL,
}

public enum UnitOfMeasure
{
    Metric,
    Imperial
}

public enum Units
{
    Millimeter,
    Centimeter,
    Meter,
    Inch,
    Foot
}

public enum ValueProgression
{
    Constant,
    Random,
    Eased
}
/// <summary>
/// CreateParticle aliases Particle at 0.
/// </summary>
public enum WeaponValidEventType
{
   Particle, ShakeCamera, Audio, BreakPoint, StartSkill, CreateParticle = Particle
}

/// <summary>
/// None is last at 16 rather than 0, so a field left at its default reads as Idle.
/// </summary>
public enum animType
{
    Idle, Hurt, Attack01, Attack02, Skill01, Skill02, Skill03, Skill04, Skill05,Injure,Die,Run,Walk,Sprint,KeepAway,JumpKeepAway,None
}

public enum iTweenFSMType
{
    all, move, rotate, scale, shake, position, value, look
}
