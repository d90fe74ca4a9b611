/*
 * Shows one package item: a sprite from PackageItemImage and a count whose format depends on pid.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleSlot : MonoBehaviour
{
    [SerializeField] Image imgIcon;
    [SerializeField] Text txtCount;

    public void Setup(int pid, int count)
    {
        // pid is 1-based, so pid 1 uses entry 0.
        imgIcon.sprite = Singleton<ImageManager>.Instance.PackageItemImage[pid-1];
        
        // pid 9 shows the bare number, pid 11 goes through SecToHour, and others get an "x"
        // prefix, e.g. 3 becomes "x3".
        if(pid == 9)
        {
            txtCount.text = string.Format("{0}", count);
        }
        else if(pid == 11)
        {
            txtCount.text = GameUtils.SecToHour(count);
        }
        else
        {
            txtCount.text = string.Format("x{0}",count);
        }

        
    }

}
