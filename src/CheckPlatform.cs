/*
 * Destroys its own game object at start when the running platform differs from the configured one.
 */
using UnityEngine;

public class CheckPlatform : MonoBehaviour
{
    public RuntimePlatform m_requiredPlatform;

	// Use this for initialization
	void Start ()
    {
        if (Application.platform != m_requiredPlatform)
        {
            Destroy(gameObject);
        }
	}
}
