/*
 * Displays current money as "$1,234" or "-$1,234". On each real change of the money state it sets
 * a green arrow for a rise or a red one for a fall.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class MoneyCounter : MonoBehaviour
{
    [SerializeField]
	private ChangeValueArrows m_changeValueArrows;

    private float m_currentMoneyValue;
    private float m_previousValue;

    private Text m_text;
    private State m_moneyState;

    private void Awake()
    {
        m_text = GetComponent<Text>();

        m_moneyState = Player.Instance.GetPlayerState("money");
        m_moneyState.OnStateChanged += OnStateChange;
    }

    private void Start()
    {
        m_previousValue = m_moneyState.Value;
        SetText(m_moneyState.Value);
    }

	private void SetText(float v)
    {
        m_text.text = string.Format("{0:$#,0;-$#,0}", v);
    }

    private void OnStateChange(State s)
    {
        // update money
		if(s.Name == "money")
        {
            // An update that leaves the value unchanged returns here, so the arrow only moves on
            // an actual change.
            if(m_previousValue == m_moneyState.Value)
                return;
            SetText(m_moneyState.Value);
            m_changeValueArrows.SetArrow(m_previousValue < m_moneyState.Value ? ChangeValueArrow.ArrowType.Green : ChangeValueArrow.ArrowType.Red);
            m_previousValue = m_moneyState.Value;
        }
    }
}
