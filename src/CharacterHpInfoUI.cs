/*
 * A head-top HP display bound to one character. Init copies the name, level and HP and marks the
 * display ready, and Update then refreshes HP every frame while a main camera exists. When
 * isAttachToCharacter is set, the object hides itself once the character is dead and turns its
 * parent to the camera's rotation. Partner-tagged characters get no HP bar.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色UI
/// 頭頂HP條
/// </summary>
public class CharacterHpInfoUI : MonoBehaviour
{
    /// <summary>
    /// 角色
    /// </summary>
    public IGameCharacter m_Character;
    /// <summary>
    /// 顯示角色名字
    /// </summary>
    public Text textName;
    /// <summary>
    /// 顯示角色等級
    /// </summary>
    public Text textLv;
    /// <summary>
    /// 顯示角色HP
    /// </summary>
    public SliderBarUI uibar_hp;

    /// <summary>
    /// 此UIHpBar是否綁定角色造型
    /// </summary>
    public bool isAttachToCharacter = false;

    // 造型與攝影機的距離
    private float fDistance;
    // 角色UI是否初始化
    private bool isInit = false;

    #region Unity內建function

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // The name and level labels are hidden here; Init sets their text but does not show them.
        textName.gameObject.SetActive(false);
        textLv.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the already-assigned m_Character and otherwise does the same as the overload below.
    /// </summary>
    public void Init()
    {
        CharacterStatus cs = m_Character.CharacterStatus;

        // A null status hides the whole object and leaves isInit false, so Update skips it.
        if (cs == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);            
        }

        if (textName != null)
            textName.text = cs.nickname;

        if (textLv != null)
            textLv.text = "Lv." + cs.lv;

        if (uibar_hp != null)
        {
            uibar_hp.SetMaxValue(cs.fightAbi.max_hp);
            uibar_hp.SetValue(cs.fightAbi.hp);
        }

        // Partner characters have their bar hidden, though Update keeps writing values to it.
        if(m_Character.tag == "Partner")
        {
            uibar_hp.gameObject.SetActive(false);
        }

        isInit = true;
    }

    public void Init(IGameCharacter character)
    {
        m_Character = character;

        CharacterStatus cs = character.CharacterStatus;

        if (cs == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);            
        }

        if (textName != null)
            textName.text = cs.nickname;

        if (textLv != null)
            textLv.text = "Lv." + cs.lv;

        if (uibar_hp != null)
        {
            uibar_hp.SetMaxValue(cs.fightAbi.max_hp);
            uibar_hp.SetValue(cs.fightAbi.hp);
        }

        if(m_Character.tag == "Partner")
        {
            uibar_hp.gameObject.SetActive(false);
        }

        isInit = true;
    }

    /// <summary>
    /// 系統用
    /// </summary>
    void Update()
    {
        // Without a main camera, nothing is refreshed.
        if (Camera.main == null)
        {
            return;
        }

        if (!isInit)
        {
            return;
        }

        // Unattached displays keep updating even after the character dies.
        if (!isAttachToCharacter)
        {
            UpdateStatus(m_Character.CharacterStatus);
        }
        else
        {
            if (m_Character == null || !m_Character.IsAlive)
            {
                // Deactivating the object also stops Update; something else has to re-enable it,
                // as the character's relive does.
                this.gameObject.SetActive(false);
                return;
            }

            UpdateStatus(m_Character.CharacterStatus);

            // Copying the camera's rotation onto the parent keeps the bar facing the screen.
            base.transform.parent.rotation = Camera.main.transform.rotation;
        }
    }
    #endregion

    // 更新顯示
    private void UpdateStatus(CharacterStatus status)
    {
        if (status == null)
        {
            return;
        }

        // Max is set before value, so the bar rescales before showing the current HP.
        uibar_hp.SetMaxValue(status.fightAbi.max_hp);
        uibar_hp.SetValue(status.fightAbi.hp);
    }
}
