/*
 * Holds references to the game's UI controllers and panels, and registers itself with the shared
 * event manager in Awake so other systems can reach them.
 */
using UnityEngine;

/// <summary>
/// UI 管理器
/// </summary>
public class UIManager : MonoBehaviour
{
    public MainUIControl MainUI;
    public SystemUIControl SystemUI;
    public MenuUI MenuUI;
    public GameObject gDeadUI;
    public GameObject gGameOverUI;
    public GameObject gGameCompleteUI;
    public MagicScrollUIControl MagicScroll;

    private void Awake()
    {
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
    }
}
