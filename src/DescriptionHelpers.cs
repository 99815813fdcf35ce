/*
 * IsCommandPositive and GetCommandDescription test the command's runtime type in turn. The first
 * falls back on the sign of Value and the second on an empty string. Every state, entity and
 * impact id shown to the player is turned into text through LanguageController.
 */
using UnityEngine;

/// <summary>
/// Texts and colours that describe commands to the player.
/// </summary>
public static class DescriptionHelpers
{
    /// <summary>
    /// RRGGBBAA, as rich text's &lt;color=#...&gt; takes it.
    /// </summary>
    public static string ColorToHex(Color c)
    {
        // For example, opaque red gives FF0000FF.
        return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
    }

    private static int ToByte(float v)
    {
        // Rounds to the nearest value and clamps. For example, 0.5 gives 127.5 + 0.5 = 128, and
        // 1.2 gives 306, which clamps to 255.
        return Mathf.Clamp((int)(v * 255f + 0.5f), 0, 255);
    }

    /// <summary>
    /// Good for the player: a gain, an Add, a level up, a positive impact or the removal of a
    /// negative one.
    /// </summary>
    public static bool IsCommandPositive(Command c)
    {
        var entityCommand = c as EntityCommand;
        if (entityCommand != null)
        {
            // Change, Set and the percent kinds are not decided here and fall through to the
            // checks below.
            switch (entityCommand.CommandType)
            {
                case EntityCommandType.Add:
                case EntityCommandType.LevelUp:
                case EntityCommandType.SetLevel:
                    return true;
                case EntityCommandType.Remove:
                    return false;
            }
        }
        var impactCommand = c as ImpactCommand;
        if (impactCommand != null)
        {
            var impact = GameData.GetImpact(impactCommand.ID);
            var positive = impact != null && impact.Type == Impact.ImpactType.positive;
            // Adding a positive impact or removing a non-positive one counts as good. An unknown
            // impact counts as not positive, so removing it counts as good.
            return impactCommand.CommandType == ImpactCommandType.add ? positive : !positive;
        }
        if (c is EventCommand)
            return true;
        // Player commands and the remaining entity kinds are judged by sign, and a Value of 0
        // counts as positive.
        return c.Value >= 0;
    }

    /// <summary>
    /// One short line: what the command changes and by how much for that count, e.g. "+$50",
    /// "-2 energy", "+1 bicycle", "cold".
    /// </summary>
    public static string GetCommandDescription(Command c, int count = 1)
    {
        var playerCommand = c as PlayerCommand;
        if (playerCommand != null)
        {
            var name = Name(c.State);
            switch (playerCommand.CommandType)
            {
                case PlayerCommandType.Change:
                    // The two sections format gains and losses separately. For example, Value 25
                    // with count 2 gives +$50 for money, and -3 gives -3 followed by the state's
                    // name. Zero shows as +0.
                    return c.State == "money" ? string.Format("{0:+$#,0;-$#,0}", c.Value * count) : string.Format("{0:+#,0;-#,0} {1}", c.Value * count, name);
                case PlayerCommandType.ChangePercent:
                    // The optional decimal drops when unused, so 12.5 gives +12.5% and 10 gives
                    // +10%.
                    return string.Format("{0:+#,0.#;-#,0.#}% {1}", c.Value * count, name);
                case PlayerCommandType.Set:
                    return string.Format("{0} = {1:#,0}", name, c.Value * count);
                default:
                    // Only SetPercent is left among the player kinds, and it is shown as a
                    // multiplier by that percentage.
                    return string.Format("{0} × {1:#,0.#}%", name, c.Value * count);
            }
        }

        var entityCommand = c as EntityCommand;
        if (entityCommand != null)
        {
            var entity = Name(entityCommand.ID);
            switch (entityCommand.CommandType)
            {
                case EntityCommandType.Add:
                    // Add and Remove show the count and ignore Value.
                    return string.Format("+{0} {1}", count, entity);
                case EntityCommandType.Remove:
                    return string.Format("-{0} {1}", count, entity);
                case EntityCommandType.LevelUp:
                    return string.Format("{0}: {1} +1", entity, Name("level"));
                case EntityCommandType.SetLevel:
                    // Unlike Change, SetLevel shows Value without multiplying it by count.
                    return string.Format("{0}: {1} {2}", entity, Name("level"), c.Value);
                case EntityCommandType.Change:
                    return string.Format("{0:+#,0;-#,0} {1} {2}", c.Value * count, entity, Name(c.State));
                case EntityCommandType.ChangePercent:
                    return string.Format("{0:+#,0.#;-#,0.#}% {1} {2}", c.Value * count, entity, Name(c.State));
                default:
                    // Set and SetPercent both end here, shown as an assignment.
                    return string.Format("{0} {1} = {2:#,0}", entity, Name(c.State), c.Value * count);
            }
        }

        var impactCommand = c as ImpactCommand;
        if (impactCommand != null)
            return (impactCommand.CommandType == ImpactCommandType.add ? "+" : "-") + Name(impactCommand.ID);

        var eventCommand = c as EventCommand;
        // Any other command type yields an empty string.
        return eventCommand != null ? Name(eventCommand.ID) : "";
    }

    private static string Name(string id)
    {
        return LanguageController.GetStringByID(id, true);
    }
}
