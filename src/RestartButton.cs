/*
 * On click, passes a restart action for the GameController singleton to
 * ActionConfirmation.Confirm, with null as the second argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class RestartButton : MonoBehaviour
{
	private Button m_button;
	// Use this for initialization
	void Awake () {
		m_button = GetComponent<Button>();
		m_button.onClick.AddListener(OnClick);
	}
	
	void OnClick()
	{
		ActionConfirmation.Confirm(new UnityAction(() => MonoBehaviourSingleton<GameController>.Instance.RestartGame()), null);
	}
}
