/*
 * Builds and runs the inventory bag panel. Each time the panel is enabled it clears the grid,
 * creates one slot per stack of every item in the bag and disables the use and hotkey buttons.
 * Selecting a slot moves the shared highlight onto it and enables those buttons. Using asks the
 * manager to consume one of the selected item, and sorting asks the manager to reorder the bag and
 * then rebuilds the grid the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameItemBagControlUI : MonoBehaviour
{
    public MyGameItemManager m_MyGameItemManager;
    [SerializeField][Header("現在被選中的道具")]
    private GameItemUI m_SelectGameItemUI;

    [SerializeField][Header("現在被選中的角色")]
    private GameObject m_nowSleectCharacter;

    [Header("連結")]
    public RectTransform m_slotsGrid;
    public RectTransform m_select;
    public LocalizeUI m_gameItemDescription;

    [Header("使用道具按鈕")]
    public Button m_useButton;
    public Image m_useImage;

    [Header("設為快捷鍵按鈕")]
    public Button m_hotKeyButton;
    public Image m_hotKeyImage;

    [Header("整理按鈕")]
    public Button m_sortButton;
    public Image m_sortImage;

    [Header("主角按鈕")]
    public Toggle m_mainCharacterButton;
    [Header("夥伴1按鈕")]
    public Toggle m_TeammateButton1;
    [Header("夥伴2按鈕")]
    public Toggle m_TeammateButton2;

    [Header("道具的Prefab")]
    public GameObject m_gameItemUI;
    
	private void Awake()
	{
        m_MyGameItemManager = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager;
	}
	private void OnEnable()
	{
        Cleardata();
        SetBags();
        InitButton();
	}

    private void InitButton()
    {
        m_useButton.interactable = false;
        m_useImage.color = Color.clear;
        m_hotKeyButton.interactable = false;
        m_hotKeyImage.color = Color.clear;
    }

    private void Cleardata()
    {
        m_select.gameObject.SetActive(false);
        // The highlight is moved back under the panel first, so removing the slot children does
        // not destroy it.
        m_select.SetParent(transform);
        MyGameTools.RemoveAllChildObject(m_slotsGrid);
        // Drops the reference to the selected slot, whose object is being removed.
        m_SelectGameItemUI = null;
    }

    private void SetBags()
    {
        // Iterates over the values of the manager's bag dictionary, so the slot order follows that
        // dictionary.
        foreach (MyGameItem gameitem in m_MyGameItemManager.MyGameItemBag.Values)
        {
            DividedStack(gameitem.itemID, gameitem.itemNumber);
        }
    }

    /// <summary>
    /// 將同樣id的道具放不同堆疊中
    /// </summary>
    private bool DividedStack(int item_id, int item_number)
    {
        // Splits the count recursively into full stacks plus a remainder. With ItemStack 10 and 23
        // items it creates slots of 10, 10 and 3. Exactly 10 gives one slot of 10, and a count of
        // 0 still gets one slot showing 0. The method always returns true.
        int remainingNumber = item_number - GameItemStaticDate.s_GameItemMap[item_id].ItemStack;
        if (remainingNumber > 0)
        {
            CreateGameItemUI(new MyGameItem(item_id, GameItemStaticDate.s_GameItemMap[item_id].ItemStack));
            DividedStack(item_id, remainingNumber);
        }
        else
        {
            CreateGameItemUI(new MyGameItem(item_id, item_number));
        }
        return true;
    }

    private void CreateGameItemUI(MyGameItem gameitem)
    {
        // Each slot is a new instance of the item prefab under the grid.
        RectTransform gameitemtran = MyGameTools.AddChild(m_gameItemUI, m_slotsGrid, true);
        GameItemUI gameItemUI = gameitemtran.GetComponent<GameItemUI>();
        gameItemUI.SetGameItem(gameitem, this);
    }

    /// <summary>
    /// 聯動GameItem被選中
    /// </summary>
    /// <param name="gameItemUI"></param>
    public void SelectGameItem(GameItemUI gameItemUI)
    {
        InitButton();
        // Clears the previous slot's flag before marking the new one, so only one slot has
        // m_isSelect set.
        if (m_SelectGameItemUI != null)
        {
            m_SelectGameItemUI.m_isSelect = false;
        }
        m_SelectGameItemUI = gameItemUI;
        m_SelectGameItemUI.m_isSelect = true;
        // Reparenting, zeroing the position and setting scale to one centres the highlight on the
        // slot at full size.
        m_select.SetParent(gameItemUI.transform);
        m_select.anchoredPosition = Vector2.zero;
        m_select.localScale = Vector3.one;
        m_select.gameObject.SetActive(true);
        m_useButton.interactable = true;
        m_useImage.color = Color.white;
        m_hotKeyButton.interactable = true;
        m_hotKeyImage.color = Color.white;
    }

    public void OnUseGameItem()
    {
        // Consumes one of the selected item by its ID. The grid is not rebuilt here.
        m_MyGameItemManager.UseGameItem(m_SelectGameItemUI.m_ItemID,1);
    }

    public void OnSetHotKey()
    {
        Debug.Log("設定到快捷鍵");
    }

    public void OnSortGameItem()
    {
        Debug.Log("整理包包");
        m_MyGameItemManager.SortGameItem();
        // The manager reorders the bag, so the grid is cleared and rebuilt to match the new order.
        Cleardata();
        SetBags();
        InitButton();
    }

    public void OnChlickMaincharacterButton(bool isOn)
    {
        // These toggle handlers only log, and only when the toggle turns on.
        if (isOn)
        {
            Debug.Log("選擇了主角");
        }
    }

    public void OnChlickTeammateButtonOne(bool isOn)
    {
        if (isOn)
        {
            Debug.Log("選擇了隊友1");
        }
    }

    public void OnChlickTeammateButtonTwo(bool isOn)
    {
        if (isOn)
        {
            Debug.Log("選擇了隊友2");
        }
    }
}
