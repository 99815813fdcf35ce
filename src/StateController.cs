/*
 * Shows one player state against its counterpart named "max_" plus the state name, as a fill bar,
 * two numbers and change arrows. Awake subscribes to change events on both states. Each change
 * updates the texts and arrows at once, while Update eases the bar fill and its color toward the
 * new ratio every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateController : MonoBehaviour {

    [SerializeField]
    private Image m_img;
	private Color m_startColor;
    [SerializeField]
    private Color m_lowColor = Color.red;

	[SerializeField]
	private string m_state;
    [SerializeField]
    private Text m_name;
	[SerializeField]
	private Text m_currentValueText;
	[SerializeField]
    private Text m_maxValueText;

	[SerializeField]
	private ParticleSystem m_increaseParticleSystem = null;

    private State m_currentState = null;
    private float m_previousCurrentState = 0;
    private float m_currentShowValue = 1;
    [SerializeField]
    private ChangeValueArrows m_currentStateChangeArrows = null;

	private State m_maxState = null;
    private float m_previousMaxValue = 0;
    private float m_currentShowMaxValue = 1;
    [SerializeField]
    private ChangeValueArrows m_maxStateChangeArrows = null;

    void Awake()
	{
		m_currentState = Player.Instance.GetPlayerState(m_state);
		m_currentState.OnStateChanged += OnStateChanged;

		m_maxState = Player.Instance.GetPlayerState("max_"+m_state);
        m_maxState.OnStateChanged += OnStateChanged;
	}
    // Use this for initialization
    void Start ()
    {
		m_startColor = m_img.color;
		m_name.text = LanguageController.GetStringByID(m_state, true, true).ToUpper();
        SetCurrentValue(m_currentState.Value);
        SetMaxValue(m_maxState.Value);
    }

    // Update is called once per frame
    void Update ()
	{
        float maxValue = m_maxState.Value;
        float currentValue = m_currentState.Value;

        // This is the ratio of current to max: 30 of 120 gives 0.25. Each frame the fill moves
        // deltaTime*3 of the remaining gap, so it keeps approaching the target instead of arriving
        // at a fixed time.
        float value = currentValue/maxValue;

        if (value != m_img.fillAmount || m_currentShowValue != currentValue || m_currentShowMaxValue != maxValue){
            m_currentShowValue = Mathf.Lerp(m_currentShowValue, currentValue, Time.deltaTime * 3f);
            m_currentShowMaxValue = maxValue;
			m_img.fillAmount = Mathf.Lerp(m_img.fillAmount, value, Time.deltaTime * 3f);
            // The color runs from m_lowColor at empty fill to the image's starting color at full
            // fill.
            m_img.color = Color.Lerp(m_lowColor, m_startColor, m_img.fillAmount);
        }
	}

    void SetCurrentValue(float v)
    {
		// The value is capped at max before display, so 130 of 120 shows as 120 and is also stored
		// as 120 for the next comparison.
		if (v > m_maxState.Value) v = m_maxState.Value;
		if (m_previousCurrentState < v)
		{
			m_currentStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.UP);
			if (m_increaseParticleSystem != null) m_increaseParticleSystem.Emit(1);
		}
		else if (m_previousCurrentState > v)
			m_currentStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.DOWN);
		
		// "N0" rounds away decimals and adds group separators, so 1234.6 shows as 1,235 in a
		// culture that groups with commas.
		string str = string.Format("{0:N0}", v);
		if (m_currentValueText.text != str)
			m_currentValueText.text = str;

		m_previousCurrentState = v;
    }

	void SetMaxValue(float v)
	{
        if (m_previousMaxValue < v){
            m_maxStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.UP);
        }
        else if (m_previousMaxValue > v){
            m_maxStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.DOWN);
        }

		m_maxValueText.text = string.Format("{0:N0}", v);

        m_previousMaxValue = v;
	}

	void OnStateChanged(State s)
	{
		if (s.Name == m_state)
            SetCurrentValue(s.Value);
		else if (s.Name == "max_"+m_state)
            SetMaxValue(s.Value);
	}
}
