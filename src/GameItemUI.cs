/*
 * Represents one item icon, either as a bag slot that reports clicks back to its bag panel or as a
 * placed icon that cannot be clicked. Each SetGameItem overload looks up the item's picture name
 * in the static item table and loads that sprite from the Sprite folder. The bag overload also
 * shows the item count and remembers the owning panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GameItemUI : MonoBehaviour,IPointerClickHandler
{

    private GameItemBagControlUI m_GameItemBagControlUI;

    [Header("道具ID")]
    public int m_ItemID;

    [Header("道具數量")]
    public int m_Number;

    [SerializeField][Header("道具圖片ID")]
    private string m_iconID;

    [SerializeField][Header("是否可以按")]
    public bool m_isClick;

    [SerializeField][Header("是否被選中")]
    public bool m_isSelect;

    [Header("連結")]
    public Image m_icon;
    public Text m_textNumber;

    private string m_iconPath = "Sprite/";

    public void DefaultGameItem()
    {
        // Blanks the icon and the count text.
        m_icon.color = Color.clear;
        m_textNumber.text = string.Empty;

    }

    public void SetGameItem(MyGameItem gameitem, GameItemBagControlUI gameItemBagControlUI)
    {
        m_ItemID = gameitem.itemID;
        m_Number = gameitem.itemNumber;
        m_GameItemBagControlUI = gameItemBagControlUI;
        m_iconID = GameItemStaticDate.s_GameItemMap[gameitem.itemID].ItemPicture;
        m_textNumber.text = gameitem.itemNumber.ToString();
        m_icon.sprite = MyGameTools.GetSprite(m_iconPath + m_iconID);

    }

    public void SetGameItem(int gameitemId ,Vector3 Pos , Quaternion rot)
    {
        m_ItemID = gameitemId;
        m_iconID = GameItemStaticDate.s_GameItemMap[gameitemId].ItemPicture;
        // Items with ItemProperty 5 or less get a picture chosen by the current chapter's Story
        // value. Story 1 and Story 2 or 3 each map to a fixed sprite name, and any other value
        // keeps the table picture.
        if (GameItemStaticDate.s_GameItemMap[gameitemId].ItemProperty <= 5)
        {
            int nowchapterid = (int)PlayerSaveData.s_PlayerData.NowChapterID;
            if (StageStaticData.s_StageMap[nowchapterid].Story == 1)
            {
                m_iconID = "com_185-2";
            }
            else if (StageStaticData.s_StageMap[nowchapterid].Story == 2 || StageStaticData.s_StageMap[nowchapterid].Story == 3)
            {
                m_iconID = "com_183-2";
            }
        }
        m_icon.sprite = MyGameTools.GetSprite(m_iconPath + m_iconID);
        // The image is hidden when the sprite fails to load.
        m_icon.enabled = m_icon.sprite != null;
        m_isClick = false;
        transform.position = Pos;
        transform.rotation = rot;
        transform.localScale = Vector3.one;
    }

    public void SetGameItem(int gameitemId)
    {
        m_ItemID = gameitemId;
        m_iconID = GameItemStaticDate.s_GameItemMap[gameitemId].ItemPicture;
        m_icon.sprite = MyGameTools.GetSprite(m_iconPath + m_iconID);
        m_icon.enabled = m_icon.sprite != null;
        m_isClick = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only slots with m_isClick set forward the click. The placing overloads clear that flag,
        // and the bag overload leaves it unchanged.
        if (m_isClick)
        {
            m_GameItemBagControlUI.SelectGameItem(this);            
        }
    }

}
