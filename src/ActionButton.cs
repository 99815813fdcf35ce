using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game action with the given id on click.
/// </summary>
[RequireComponent(typeof(Button))]
public class ActionButton : MonoBehaviour
{
    [SerializeField]
    private string m_actionID;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var action = GameData.GetAction(m_actionID);
        if (action != null)
            action.Do();
    }
}
