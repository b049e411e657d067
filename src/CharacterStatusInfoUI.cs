using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Status panel for one character: health, fight and job experience, nickname and level.
/// </summary>
public class CharacterStatusInfoUI : MonoBehaviour
{
    public CharacterManagerControl m_CharacterManager;

    [Header("血量")]
    public SliderBarUI uibar_hp;

    [Header("戰鬥經驗")]
    public SliderBarUI uibar_exp_fight;

    [Header("職業經驗")]
    public SliderBarUI uibar_exp_job;

    [Header("暱稱")]
    public Text uitext_name;

    [Header("等級")]
    public Text uitext_lv;

    [Header("頭像")]
    public Image ui_headicon;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A null status leaves the panel unchanged. Both experience bars use a fixed maximum of 500.
    /// </summary>
    public void UpdateStatus(CharacterStatus status)
    {
        if (status == null) return;

        uibar_hp.SetMaxValue(status.fightAbi.max_hp);
        uibar_hp.SetValue(status.fightAbi.hp);

        uibar_exp_fight.SetMaxValue(500);
        uibar_exp_fight.SetValue(status.exp);

        uibar_exp_job.SetMaxValue(500);
        uibar_exp_job.SetValue(status.jobExp);

        uitext_name.text = status.nickname;

        uitext_lv.text = status.lv.ToString();
    }
}
