/*
 * Holds the text label showing one buff's type number.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffItemUI : MonoBehaviour {

    public Text m_buffType;
}
