/*
 * Marks an arrow object with the type that ChangeValueArrows.SetArrow selects.
 */
using UnityEngine;

public class ChangeValueArrow : MonoBehaviour
{
    public enum ArrowType
    {
        UP,
        DOWN,
        Green,
        Red
    }

    public ArrowType Type;
}
