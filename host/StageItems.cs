// The item and quest pieces of a stage's managers prefab and of the menu, as the host builds them:
// the HUD's key item button, the stage's key item point and obstacle, the book's bag page
// (GameItemBagControlUI with its slot prefab GameItemUI) and quest page (TaskControlUI,
// TaskPageControlUI, TaskItemUI) and the weapon pickup scenes
// "Prefab/GetWeapon_<stage>_<character>". No art.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class StageItems
    {
        /// <summary>Where a stage's key item is used: the point (a trigger zone) and the obstacle it clears.</summary>
        public static readonly Vector3 KeyItemPoint = new Vector3(0, 0, 30);

        /// <summary>The stage's item and quest pieces, under its managers prefab.</summary>
        public static void Create(GameManagerControl gm, UIManager ui, MyStageType type)
        {
            MainUIControl main = ui.MainUI;
            main.m_gBtnKeyItem.onClick.AddListener(main.OnBtnUseKeyItem);
            // The HUD widgets a picked-up item shakes (MainUIControl.ShakeUI) are UI rects.
            foreach (Component widget in new Component[] { main.m_MainHpInfo, main.m_GameLifeDisplayUI, main.m_EnergyDisplayUI, main.m_SuperModeBtn })
            {
                widget.gameObject.AddComponent<RectTransform>();
            }
            KeyItemScene(gm.m_StageManager, type);

            BookUI book = Add<BookUI>("CanvasBookUI", gm.transform);
            book.m_thisUI = book.gameObject.AddComponent<CanvasGroup>();
            book.m_MenuStageInfoUI = ui.MenuUI.m_StageInfo;
            Book(book);

            int stage = int.Parse(type.ToString().Substring(1));
            for (int character = 1; character <= 2; character++)
            {
                GameObject weapon = new GameObject("GetWeapon_" + stage + "_" + character);
                Resources.RegisterPrefab("Prefab/" + weapon.name, weapon);
            }
        }

        /// <summary>The book, hidden until opened: its bag and quest pages and the toggles that open them.</summary>
        public static void Book(BookUI book)
        {
            Transform b = book.transform;
            book.m_thisUI.alpha = 0;
            book.m_thisUI.interactable = false;
            book.m_thisUI.blocksRaycasts = false;
            book.m_GameItemBagControlUI = BagPage(b);
            book.m_TaskControlUI = TaskPage(b);
            Add<Toggle>("BtnBag", b).onValueChanged.AddListener(book.OnClickBagsButton);
            Add<Toggle>("BtnTask", b).onValueChanged.AddListener(book.OnClickTaskButton);
        }

        /// <summary>The bag page, inactive until opened: the slot grid, the selection mark, Use, Hot-key and Sort.</summary>
        static GameItemBagControlUI BagPage(Transform parent)
        {
            GameObject page = Obj("BagPage", parent);
            page.SetActive(false);
            GameItemBagControlUI bag = page.AddComponent<GameItemBagControlUI>();
            Transform p = page.transform;
            bag.m_slotsGrid = Obj("SlotsGrid", p).AddComponent<RectTransform>();
            bag.m_select = Obj("Select", p).AddComponent<RectTransform>();
            bag.m_gameItemDescription = Label("ItemDescription", p).gameObject.AddComponent<LocalizeUI>();
            bag.m_useButton = Btn("BtnUseItem", p, bag.OnUseGameItem);
            bag.m_useImage = bag.m_useButton.gameObject.AddComponent<Image>();
            bag.m_hotKeyButton = Btn("BtnHotKey", p, bag.OnSetHotKey);
            bag.m_hotKeyImage = bag.m_hotKeyButton.gameObject.AddComponent<Image>();
            bag.m_sortButton = Btn("BtnSortItems", p, bag.OnSortGameItem);
            bag.m_sortImage = bag.m_sortButton.gameObject.AddComponent<Image>();
            bag.m_mainCharacterButton = Add<Toggle>("BtnMainCharacter", p);
            bag.m_mainCharacterButton.onValueChanged.AddListener(bag.OnChlickMaincharacterButton);
            bag.m_TeammateButton1 = Add<Toggle>("BtnTeammate1", p);
            bag.m_TeammateButton1.onValueChanged.AddListener(bag.OnChlickTeammateButtonOne);
            bag.m_TeammateButton2 = Add<Toggle>("BtnTeammate2", p);
            bag.m_TeammateButton2.onValueChanged.AddListener(bag.OnChlickTeammateButtonTwo);

            GameObject slot = new GameObject("GameItemSlot");
            Resources.RegisterPrefab("Prefab/GameItemSlot", slot);
            slot.AddComponent<RectTransform>();
            GameItemUI item = slot.AddComponent<GameItemUI>();
            item.m_icon = Add<Image>("Icon", slot.transform);
            item.m_textNumber = Label("Number", slot.transform);
            item.m_isClick = true;
            bag.m_gameItemUI = slot;
            return bag;
        }

        /// <summary>The quest page, inactive until opened: its list and the row prefab it fills the list with.</summary>
        static TaskControlUI TaskPage(Transform parent)
        {
            GameObject page = Obj("TaskPage", parent);
            page.SetActive(false);
            TaskControlUI task = page.AddComponent<TaskControlUI>();
            task.m_TaskPage = Add<TaskPageControlUI>("TaskPageList", page.transform);
            task.m_TaskPage.m_Grid = Obj("TaskGrid", task.m_TaskPage.transform).AddComponent<RectTransform>();
            GameObject row = new GameObject("TaskItem");
            Resources.RegisterPrefab("Prefab/TaskItem", row);
            row.AddComponent<RectTransform>();
            TaskRow(row);
            task.m_TaskPage.m_TaskItemUI = row;
            return task;
        }

        /// <summary>A quest row: description, progress and the finished mark.</summary>
        static TaskItemUI TaskRow(GameObject row)
        {
            TaskItemUI item = row.AddComponent<TaskItemUI>();
            item.m_Description = Label("TaskDescription", row.transform);
            item.m_Progress = Label("TaskProgress", row.transform);
            item.m_Finished = Obj("TaskFinished", row.transform);
            Label("Text", item.m_Finished.transform, "Done");
            return item;
        }

        /// <summary>
        /// The key item point (an event trigger zone that makes the key item usable) and the
        /// obstacle it clears, for the stages whose key item works at a point (chapters 2, 3, 5, 6).
        /// </summary>
        static void KeyItemScene(StageManagerControl stage, MyStageType type)
        {
            if (type == MyStageType.S120001 || type == MyStageType.S120004)
            {
                return;
            }
            Transform s = stage.transform;
            GameObject point = Obj("KeyItemPoint", s);
            point.transform.localPosition = KeyItemPoint;
            BoxCollider zone = point.AddComponent<BoxCollider>();
            zone.size = new Vector3(8, 4, 4);
            zone.isTrigger = true;
            point.AddComponent<MyGameEventTirgger>().m_MyGameEventParameter = new MyGameEventParameter
            {
                MyGameEventType = MyTriggerEventType.KeyItemTrigger,
                TirggerNumber = 99,
                ObjectList = new GameObject[0],
                EmitterList = new MonsterEmitter[0],
            };
            stage.m_StageSetting.m_gKeyItemTrigger = point;

            GameObject obstacle = Obj("Obstacle", s);
            obstacle.transform.localPosition = KeyItemPoint + new Vector3(0, 0, 3);
            Add<ParticleSystem>("ObstacleFX", obstacle.transform);
            Add<BoxCollider>("ObstacleWall", obstacle.transform).size = new Vector3(20, 4, 1);
            stage.m_StageSetting.m_gObstacle = obstacle;
        }
    }
}
