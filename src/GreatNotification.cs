/// <summary>
/// The single large notification of the scene.
/// </summary>
public class GreatNotification : EventNotification
{
}
