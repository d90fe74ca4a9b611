/*
 * Shows one reward: hidden for pid 0; otherwise the sprite is PackageItemImage[pid-1], with
 * hours-minutes text for pid 11 or 13 and an "x" prefix elsewhere, e.g. 5 becomes "x5".
 */
using UnityEngine;
using UnityEngine.UI;

public class UINoticeSlot : MonoBehaviour
{
    [SerializeField] Image imgIcon;
    [SerializeField] Text txtCount;

    public void Setup(int pid, int count)
    {
        gameObject.SetActive(pid != 0);

        if(pid == 0)
            return;

        imgIcon.sprite = Singleton<ImageManager>.Instance.PackageItemImage[pid-1];

        if(pid == 11 || pid == 13)
        {
            txtCount.text = GameUtils.SecToHM(count);
        }
        else
        {
            txtCount.text = string.Format("x{0}",count.ToString());
        }
    }
}
