/// <summary>
/// Shared scratch holder for app-event data (FacebookManager.m_TempBox).
/// </summary>
public class AppEventTempBox
{
}
