/*
 * Exposes the notice Button and shows or hides its whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINoticeBtn : MonoBehaviour
{
    [SerializeField]
    Button btnNotice = null;

    public Button BtnNotice { get { return btnNotice; } }

    public void SetActiveButton(bool bActive)
    {
        gameObject.SetActive(bActive);
    }
}
