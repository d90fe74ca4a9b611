/// <summary>
/// Level start goal slide for a tile (paper) level; it behaves as InGameStartPopup and differs
/// only in its art.
/// </summary>
public class InGameStartPopup_Paper : InGameStartPopup
{
}
