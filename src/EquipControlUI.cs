/*
 * Holds references for an equipment panel and fetches the item manager from the shared event
 * manager in Awake. Its other methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipControlUI : MonoBehaviour
{
    public MyGameItemManager m_MyGameItemManager;
    [SerializeField][Header("現在被選中的裝備")]
    private GameItemUI m_SelectGameItemUI;

    [SerializeField][Header("現在被選中的角色")]
    private GameObject m_nowSleectCharacter;

    [Header("連結")]
    public RectTransform m_slotsGrid;

    public RectTransform m_select;
    public LocalizeUI m_gameItemDescription;
    [Header("道具的Prefab")]
    public GameObject m_gameItemUI;

    private void Awake()
    {
        m_MyGameItemManager = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager;
    }

    void Start ()
    {

    }

    void Update ()
    {

    }

    public void SelectGameItem(EquipSlotUI equip)
    {

    }
}
