/// <summary>
/// Level start goal slide for a pogo-stick level; it behaves as InGameStartPopup and differs
/// only in its art.
/// </summary>
public class InGameStartPopup_Pogo : InGameStartPopup
{
}
