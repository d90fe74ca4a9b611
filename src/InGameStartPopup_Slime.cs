/// <summary>
/// Level start goal slide for a level with a slime collect goal; it behaves as InGameStartPopup and differs
/// only in its art.
/// </summary>
public class InGameStartPopup_Slime : InGameStartPopup
{
}
