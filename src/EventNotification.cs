/// <summary>
/// A notification built from text ids: each id is shown as its localized text.
/// </summary>
public class EventNotification : CommonNotification
{
    public new void SetText(string id)
    {
        base.SetText(LanguageController.GetStringByID(id));
    }

    public new void SetText(string id1, string id2)
    {
        base.SetText(id1, LanguageController.GetStringByID(id2));
    }
}
