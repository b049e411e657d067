/*
 * Holds one global registry that maps button names to their cooldown components. The static
 * helpers look up a name and either start that button's cooldown or report its state. When the
 * name is not registered they do nothing or return false.
 */
using System.Collections.Generic;

public class ButtonCDManager  {

    public static ButtonCDManager s_ButtonCDManager = new ButtonCDManager();

    private Dictionary <string,ButtonCD> m_listBtnCD = new Dictionary<string, ButtonCD>();

    private ButtonCDManager()
    {
        s_ButtonCDManager = this;
    }

    public ButtonCD GetButtonCD(string name)
    {
        // An unknown name gives null rather than throwing.
        if (!m_listBtnCD.ContainsKey(name))
        {
            return null;
        }
        return m_listBtnCD[name];
    }

    /// <summary>
    /// The latest registration for a name wins, so a reloaded stage's button replaces the
    /// destroyed one.
    /// </summary>
    public void RegisterBtnCD(string name, ButtonCD btn)
    {
        m_listBtnCD[name] = btn;
    }

    public static void OnActiveBtnCD(string btnname, float time = -1)
    {
        if (ButtonCDManager.s_ButtonCDManager.GetButtonCD(btnname) == null)
        {
            return;
        }
        // A time of zero or less, including the default -1, keeps the button's current duration.
        if (time > 0)
        {
            ButtonCDManager.s_ButtonCDManager.GetButtonCD(btnname).ActiveCDTime(time);
        }
        else
        {
            ButtonCDManager.s_ButtonCDManager.GetButtonCD(btnname).ActiveCDTime();
        }
    }

    public static bool IsBtnCD(string btnname)
    {
        if (ButtonCDManager.s_ButtonCDManager.GetButtonCD(btnname) == null)
        {
            return false;
        }
        return ButtonCDManager.s_ButtonCDManager.GetButtonCD(btnname).IsCD;
    }
}
