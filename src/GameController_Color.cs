/*
 * Makes UI elements follow the current color scheme held by GameController. ColorScheme is an
 * asset of named colors and a background sprite. The background and button components each
 * subscribe to GameController.ColorSchemeChanged in Awake, apply the scheme once right away, and
 * unsubscribe in OnDestroy. Buttons look up their colors by field name through
 * ColorSchemeColorPicker.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using System;

[CreateAssetMenu(fileName = "ColorScheme", menuName = "Create color scheme", order = 1)]
public class ColorScheme : ScriptableObject
{
    public string Name;
    public Sprite BackgroundSprite;
    public Color DefaultColor = Color.cyan;
    public Color BackgroundColor = Color.white;
    public Color HeadGold = Color.white;
    public Color HeadMoney = Color.white;
    public Color HeadDay = Color.white;
    public Color Header_btn_normal = Color.white;
    public Color Header_btn_highlighted = Color.white;
    public Color Header_btn_pressed = Color.white;

    public Color StatsTextColor = Color.white;

    public Color Line = Color.white;

}

[RequireComponent(typeof(Image))]
public class ColorSchemeBackground : MonoBehaviour
{
    /// <summary>
    /// The background is set once here because the event fires only on later scheme changes.
    /// </summary>
    public void Awake ()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
        UpdateBackground();
    }

    private void OnDestroy()
    {
        GameController.ColorSchemeChanged -= ColorSchemeChanged;
    }

    private void ColorSchemeChanged(ColorScheme colorScheme)
    {
        UpdateBackground();
    }

    private void UpdateBackground()
    {
        // The sprite is read each time, so swapping CurrentColorScheme and raising the event is
        // enough to refresh it.
        GetComponent<Image>().sprite = GameController.Instance.CurrentColorScheme.BackgroundSprite;
    }
}

[RequireComponent(typeof(Selectable))]
public class ColorSchemeButton : MonoBehaviour
{
    public ColorSchemeColorPicker Normal;
    public ColorSchemeColorPicker Highlighted;
    public ColorSchemeColorPicker Pressed;
    public ColorSchemeColorPicker Disabled;

    private void Awake()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
        UpdateColors();
    }

    private void OnDestroy()
    {
        GameController.ColorSchemeChanged -= ColorSchemeChanged;
    }

    private void ColorSchemeChanged(ColorScheme colorScheme)
    {
        UpdateColors();
    }

    private void UpdateColors()
    {
        Selectable btn = GetComponent<Selectable>();
        // The default block is overwritten at once by the button's own colors, so fields not set
        // below, such as fade duration, keep their current values.
        ColorBlock b = ColorBlock.defaultColorBlock;
        b = btn.colors;
        b.normalColor = Normal.GetColor();
        b.disabledColor = Disabled.GetColor();
        b.highlightedColor = Highlighted.GetColor();
        b.pressedColor = Pressed.GetColor();

        btn.colors = b;
    }
}

[Serializable]
public class ColorSchemeColorPicker
{
    public string ColorName;

    /// <summary>
    /// Получить цвет объекта, используя рефлексию
    /// </summary>
    /// <returns>Цвет</returns>
    public Color GetColor()
    {
        // ColorName must match a public ColorScheme field exactly, so "HeadGold" reads HeadGold,
        // and an empty name falls back to DefaultColor.
        FieldInfo colorField = typeof(ColorScheme).GetField(ColorName != "" ? ColorName : "DefaultColor");
        if (colorField == null)
        {
            // An unknown name is logged and gives black instead of throwing.
            Debug.Log(ColorName);
            return Color.black;
        }
        // Before the controller or its scheme exists, black is returned, so a button set up early
        // shows black until the next scheme change.
        if (GameController.Instance == null || GameController.Instance.CurrentColorScheme == null)
        {
            return Color.black;
        } 
        return (Color)colorField.GetValue(GameController.Instance.CurrentColorScheme);
    }
}
