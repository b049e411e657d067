/*
 * Shows an integer value against a maximum as a fill bar with optional value, maximum and percent
 * texts. Both setters clamp to zero, but the current value may exceed the maximum, which tints the
 * percent text and shows a second image. Changes update the texts and percent at once, while
 * DrawFillBar eases the image's fill toward the target on every FixedUpdate and once more through
 * a delayed Invoke.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class SliderBarUI : MonoBehaviour
{
	//---------------------------------------------------------------------
	//	MEMBER VARIABLES
	//---------------------------------------------------------------------

	[SerializeField] public Image 		m_CurValueBarImage;				// Image pro Bar
	[SerializeField] private Image 		m_MaxValueBarImage;				// Image pro Bar
	[SerializeField] private Text 		m_CurValueText;					// 當前數值
	[SerializeField] private Text 		m_MaxValueText;					// 最大數值
	[SerializeField] private Text 		m_CurPercentText;					// 百分比



	[SerializeField] private int		m_MaxValue 		= 100;			// 最大值
	[SerializeField] private int		m_CurValue 		= 100;			// 當前值

	[SerializeField] private UnityEvent	m_OnChange		= new UnityEvent();	// 數值改變時候 被呼叫的事件

	[SerializeField] private Color		m_BasicFillColor	= Color.white;
	[SerializeField] private Color		m_OverFillColor		= Color.white;

	/// <summary>
	/// Fraction of the remaining gap the fill closes per DrawFillBar call.
	/// </summary>
	private float fillSpeed = 0.05f;	// 畫面上的跑動時間

	//---------------------------------------------------------------------
	//	PROPERTIES
	//---------------------------------------------------------------------

	public int maxValue
	{
		get		{ return m_MaxValue; }
		// Assignments go through the setters, so clamping, text updates and m_OnChange apply.
		set		{ SetMaxValue(value); }
	}

	public int value
	{
		get		{ return m_CurValue; }
		set		{ SetValue(value); }
	}

	//---------------------------------------------------------------------
	//	PUBLIC METHODS
	//---------------------------------------------------------------------

	public void SetMaxValue(int value)
	{
		if(value < 0) 
			value = 0;

		if(m_MaxValue != value)
		{
			m_MaxValue = value;

			// Lowering the maximum below the current value pulls the current value down with it:
			// current 80 and a new maximum of 50 leave 50 of 50.
			if(m_CurValue > m_MaxValue)
			{
				m_CurValue = m_MaxValue ;
				// The shown value follows the clamp; SetValue with the same number changes nothing.
				if(m_CurValueText != null)
					m_CurValueText.text = m_CurValue.ToString();
				if(m_OnChange != null)
					m_OnChange.Invoke();
			}

			// update UI
			if(m_MaxValueText != null)
				m_MaxValueText.text = m_MaxValue.ToString();

			UpdateBarFill();
		}
	}

	//---------------------------------------------------------------------
	// 數值改變時候 觸發的事件
	//---------------------------------------------------------------------

	public void SetValue (int value)
	{
		// Only negatives are clamped; a value above the maximum is kept and shown as over-fill.
		if (value < 0)
			value = 0;

		// An unchanged value updates nothing and raises no event.
		if (m_CurValue != value) 
		{
			m_CurValue = value;

			if (m_CurValueText != null)
				m_CurValueText.text = m_CurValue.ToString ();

			UpdateBarFill (); // update UI

			if (m_OnChange != null)
				m_OnChange.Invoke ();
		}
	}

	public void UpdateBarFill () 
	{
		float ratio = (float)m_CurValue / (float)m_MaxValue;

		if (m_CurPercentText != null) {
			float normal_percent = ratio * 100;
			// Any nonzero ratio below 1% shows as 1%: 3 of 500 gives 0.6, raised to 1; an exactly
			// zero ratio shows 0%.
			normal_percent = normal_percent < 1 ? 1 : normal_percent;
			m_CurPercentText.text = ratio != 0 ? normal_percent.ToString ("###") + "%" : "0%";
		}
		// Schedules one extra fill step after one frame's delta time.
		Invoke ("DrawFillBar", UnityEngine.Time.deltaTime);
	}

	private void FixedUpdate(){
		DrawFillBar();
	}

	//---------------------------------------------------------------------
	// 數值改變的動畫
	//---------------------------------------------------------------------
	private void DrawFillBar () {


		float fromRatio = m_CurValueBarImage.fillAmount;
		float toRatio = (float)m_CurValue / (float)m_MaxValue;

		// Each call closes 5% of the remaining gap: from 0 toward 1 the fill goes 0.05, then
		// 0.0975, and so on, until the 0.001 check passes and the fill snaps to the target.
		float stepChange = (toRatio - fromRatio) * fillSpeed;

		if (Extensions.AlmostEquals (fromRatio, toRatio, 0.001f)) {
			m_CurValueBarImage.fillAmount = toRatio;
		} else {m_CurValueBarImage.fillAmount += stepChange;}



		//當數值累積到 超過限制值的話 改變顏色
		if(m_CurPercentText != null)
			m_CurPercentText.color = toRatio > 1 ? m_OverFillColor : m_BasicFillColor;

		// The second image is shown only while the current value exceeds the maximum.
		if(m_MaxValueBarImage != null)
			m_MaxValueBarImage.gameObject.SetActive(toRatio > 1);
	}


	/// <summary>
	/// Hides or shows the parent of the current value text, taking any siblings under it along.
	/// </summary>
	public void OnSetTextVisible(bool isOn){
		if(m_CurValueText != null)
			m_CurValueText.transform.parent.gameObject.SetActive(isOn);
	}
}
