/*
 * Groups each reward slot's UI references (icon, count, lock icon, unlock level) into a list that
 * Unity serializes and shows in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ImageTextPair
{
    public Image imgIcon;
    public Text txtCount;

    public GameObject goLockIcon;
    public Text txtUnlockLV;
}

public class FXWelcomebackRewardBox : MonoBehaviour
{
    public List<ImageTextPair> listImgTxtPair = new List<ImageTextPair>();
}
