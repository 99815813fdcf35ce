using UnityEngine;

public class FaderMask : MonoBehaviour
{
    /// <summary>
    /// Hides the whole GameObject, children included, until it is activated again.
    /// </summary>
    public void DisableMask()
    {
        gameObject.SetActive(false);
    }
}
