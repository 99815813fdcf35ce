using UnityEngine;

public class ChangeValueArrows : MonoBehaviour
{
    [SerializeField]
    private ChangeValueArrow[] m_arrows;

    /// <summary>
    /// Shows the arrow of the given type and hides the others.
    /// </summary>
    public void SetArrow(ChangeValueArrow.ArrowType type)
    {
        foreach (var arrow in m_arrows)
            arrow.gameObject.SetActive(arrow.Type == type);
    }
}
