/*
 * Fills one row of a league ranking list from a UserInfo: name and color, rank, honor points, a
 * medal for ranks 1 to 3, a promotion or demotion arrow, up to two rank rewards, and a profile
 * picture. SetItem runs these steps in order. When the row is the local user, it writes the shown
 * name, rank and honor points back into NetworkManager.userInfo and shows the buff icon if the
 * medal buff is on. Users without a Facebook id get a DummyImage texture; others use a picture
 * cached in userPictureDictionary or fetched through NetworkManager.GetImage, which SetPhoto shows
 * and caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserItem : MonoBehaviour
{
    #region public member variables

    /// <summary>
    /// Inclusive rank range rank_s to rank_e for one league result value, built in
    /// ShowArrowAdvancedOrDemoted.
    /// </summary>
    public class ResultClass
    {
        public int resultType;
        public int resultTop;
        public int resultBottom;
    }
    //======= Local variable =======//
    private string uidString;

    /// <summary>
    /// NormalFrame and YellowFrame are switched opposite each other; yellow is shown only on the
    /// local user's row.
    /// </summary>
    public GameObject NormalFrame;

    public GameObject YellowFrame;
    public GameObject Gold;
    public GameObject Silver;
    public GameObject Bronze;
    public GameObject Advanced;
    public GameObject Demoted;
    public GameObject ItemBuff;

    //Profile image
    public RawImage ImageProfile;

    public Text nameText;
    public Text rankText;
    public Text honorPointText;
    public Texture defaultTexture;
    /// <summary>
    /// Reward slots; ShowRewardNumPerRank uses indexes 0 and 1, so at least two entries are needed.
    /// </summary>
    public List<UIImageTextPair> listRewardUI;
    #endregion

    #region private member variables

    private UserInfo userInfo;

    #endregion

    #region public methods

    public void SetItem(UserInfo user)
    {
        userInfo = user;

        ItemBuff.SetActive(false);

        // Local user row: an fb_uid that is "", null or "0", or no Facebook login, sets the name
        // "You" on both this UserInfo and NetworkManager.userInfo.
        if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.fb_uid == string.Empty ||
                Singleton<NetworkManager>.Instance.userInfo.fb_uid == null ||
                Singleton<NetworkManager>.Instance.userInfo.fb_uid == "0")
            {
                Singleton<NetworkManager>.Instance.userInfo.fname = user.fname = "You"; 
            }
            else
            {
                if (!Singleton<FacebookManager>.Instance.isFBLogin)
                    Singleton<NetworkManager>.Instance.userInfo.fname = user.fname = "You";
                else
                    Singleton<NetworkManager>.Instance.userInfo.fname = user.fname;
            }
            // Copies the row's rank and honor point into the local user's info.
            Singleton<NetworkManager>.Instance.userInfo.leagueRank = user.leagueRank;
            Singleton<NetworkManager>.Instance.userInfo.league_honor_point = user.honor_point;

            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                ItemBuff.SetActive(true);
            }
        }

        // InitRankBoard runs after the naming block because it reads user.fname, which may now be
        // "You".
        ShowArrowAdvancedOrDemoted(user);

        ShowRewardNumPerRank(user);

        InitRankBoard(user);

        // uidString changes on every SetItem while requestUid is captured by the GetImage
        // callbacks, so an image that arrives after the row was set to another user is dropped.
        uidString = user.fb_uid;
        string requestUid = user.fb_uid;

        // No Facebook id: ca_uid -1 to -9 picks DummyImage[1] to [9], e.g. "-3" gives
        // DummyImage[3]; the local user gets DummyImage[0] and any other user DummyImage[7].
        if (user.fb_uid == "0" || user.fb_uid == null || user.fb_uid == string.Empty)
        {
            if (int.Parse(user.ca_uid) < 0)
            {
                // A negated value above 9 matches no case and keeps the current texture.
                switch (-int.Parse(user.ca_uid))
                {
                    case 1:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[1];
                        break;
                    case 2:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[2];
                        break;
                    case 3:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[3];
                        break;
                    case 4:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[4];
                        break;
                    case 5:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[5];
                        break;
                    case 6:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[6];
                        break;
                    case 7:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[7];
                        break;
                    case 8:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[8];
                        break;
                    case 9:
                        ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[9];
                        break;
                }
            }
            else if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
            {
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[0];
            }
            else
            {
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[7];
            }
        }
        else
        {
            // The local user without a Facebook login shows DummyImage[0] even with an fb_uid.
            if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid && !Singleton<FacebookManager>.Instance.isFBLogin)
            {
                ImageProfile.texture = Singleton<ImageManager>.Instance.DummyImage[0];
            }
            else if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(user.fb_uid) == true)
            {
                // A cached entry equal to DummyImage[0] is removed and the picture fetched again;
                // any other cached texture is shown at once.
                if(Singleton<NetworkManager>.Instance.userPictureDictionary[user.fb_uid] == (Texture)Singleton<ImageManager>.Instance.DummyImage[0])
                {
                    Singleton<NetworkManager>.Instance.userPictureDictionary.Remove(user.fb_uid);
                    Singleton<NetworkManager>.Instance.GetImage(user.fb_uid, texture => { if (uidString == requestUid) SetPhoto(texture); });
                }
                else
                {
                    ImageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[user.fb_uid];
                }
            }
            else
            {
                // Not cached yet: fetched, then shown and cached by SetPhoto if this row still
                // shows the same fb_uid.
                Singleton<NetworkManager>.Instance.GetImage(user.fb_uid, texture => { if (uidString == requestUid) SetPhoto(texture); });
            }
        }
    }

    public void ShowArrowAdvancedOrDemoted(UserInfo user)
    {
        // League type 0 hides both arrows and skips the lookup.
        if (Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
        {
            this.Advanced.SetActive(false);
            this.Demoted.SetActive(false);
            return;
        }

        List<ResultClass> ResultTypeList = new List<ResultClass>();

        // For each result value from -1 up to PROMOTION, adds the range of the matching
        // leagueResultInfo entry for the local user's league; values with no entry are skipped.
        for (int resultType = -1; resultType <= (int)LEAGUE_RESULT.PROMOTION; resultType++)
        {
            if (Singleton<NetworkManager>.Instance.leagueResultInfo.Find(Item => Item.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type && Item.league_result == resultType) != null)
            {
                ResultTypeList.Add(new ResultClass());
                ResultTypeList[ResultTypeList.Count - 1].resultType = resultType;
                ResultTypeList[ResultTypeList.Count - 1].resultTop = Singleton<NetworkManager>.Instance.leagueResultInfo.Find(Item => Item.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type && Item.league_result == resultType).rank_s;
                ResultTypeList[ResultTypeList.Count - 1].resultBottom = Singleton<NetworkManager>.Instance.leagueResultInfo.Find(Item => Item.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type && Item.league_result == resultType).rank_e;
            }
        }

        // Only DEMOTION and PROMOTION switch an arrow on, and only STAY switches both off; a rank
        // outside every range changes no arrow.
        for (int i = 0; i < ResultTypeList.Count; i++)
        {
            switch ((LEAGUE_RESULT)(ResultTypeList[i].resultType))
            {
                case LEAGUE_RESULT.DEMOTION:

                    // The j loop tests resultTop <= leagueRank <= resultBottom, e.g. rank_s 21,
                    // rank_e 25 and rank 23 give j from 20 to 24, matching at 22.
                    for (int j = (ResultTypeList[i].resultTop - 1); j <= (ResultTypeList[i].resultBottom - 1); j++)
                    {
                        if (j == (user.leagueRank - 1))
                        {
                            Demoted.SetActive(true);//강등
                            break;
                        }
                    }
                    break;
                case LEAGUE_RESULT.STAY:
                    for (int j = (ResultTypeList[i].resultTop - 1); j <= (ResultTypeList[i].resultBottom - 1); j++)
                    {
                        if (j == (user.leagueRank - 1))
                        {
                            Advanced.SetActive(false);
                            Demoted.SetActive(false);
                            break;
                        }
                    }
                    break;
                case LEAGUE_RESULT.PROMOTION://승급
                    {
                        for (int j = (ResultTypeList[i].resultTop - 1); j <= (ResultTypeList[i].resultBottom - 1); j++)
                        {
                            if (j == (user.leagueRank - 1))
                            {
                                Advanced.SetActive(true);//승급
                                break;
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Hides the slot when the reward id or count is 0 or the id maps to image index -1; otherwise
    /// shows that image with the count as text.
    /// </summary>
    private void SetRewardUI(int indexUI, int iid, int count)
    {

        if (iid == 0 || count == 0)
        {
            listRewardUI[indexUI].gameObject.SetActive(false);
        }
        else
        {
            int indexImageArr = GameUtils.LeagueRewardIDToEarnItemImageIndex(iid);
            if (indexImageArr == -1)
            {
                listRewardUI[indexUI].gameObject.SetActive(false);
            }
            else
            {
                listRewardUI[indexUI].gameObject.SetActive(true);
                listRewardUI[indexUI].Init(Singleton<ImageManager>.Instance.earnItemImage[indexImageArr], count.ToString());
            }
        }
    }

    public void ShowRewardNumPerRank(UserInfo user)
    {
        // Reward entry for the local user's league type and this row's rank; if none is found both
        // slots are hidden.
        var rankInfo = Singleton<NetworkManager>.Instance.leagueRewardInfo.
            Find(Item => Item.league_type == Singleton<NetworkManager>.Instance.userInfo.league_type && Item.rank == user.leagueRank);

        if (rankInfo == null)
        {
            listRewardUI[0].gameObject.SetActive(false);
            listRewardUI[1].gameObject.SetActive(false);
        }
        else
        {
            SetRewardUI(0, rankInfo.reward_1, rankInfo.reward_1_num);
            SetRewardUI(1, rankInfo.reward_2, rankInfo.reward_2_num);
        }
    }

    public void InitRankBoard(UserInfo user)
    {
        // In league type 0, other users take a name from DummyFriendsNaming on the negated ca_uid,
        // e.g. "-2" gives "Oris", and their text color is not changed.
        if (Singleton<NetworkManager>.Instance.userInfo.league_type == 0 && user.ca_uid != Singleton<NetworkManager>.Instance.userInfo.ca_uid)
        {
            nameText.text = DummyFriendsNaming(-int.Parse(user.ca_uid));
        }
        else
        {
            nameText.text = user.fname.ToString();
            // "You" is colored differently from all other names.
            if (user.fname == "You")
            {
                this.nameText.color = new Color(0.25f, 0.074f, 0.792f);
            }
            else
            {
                this.nameText.color = new Color(0f, 0.45f, 0.58f);
            }
        }
        if (user.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
        {
            NormalFrame.SetActive(false);
            YellowFrame.SetActive(true);
        }
        else
        {
            NormalFrame.SetActive(true);
            YellowFrame.SetActive(false);
        }

        rankText.text = user.leagueRank.ToString();
        honorPointText.text = user.honor_point.ToString();

        // Ranks above 3 hide all medals; ranks 1 to 3 show Gold, Silver or Bronze, and rank 0 or
        // below matches no case and changes none.
        if (user.leagueRank > 3)
        {
            for (int i = 0; i < 3; i++)
            {
                Gold.SetActive(false);
                Silver.SetActive(false);
                Bronze.SetActive(false);
            }
        }
        else
        {
            switch (user.leagueRank - 1)
            {
                case 0:
                    this.Gold.SetActive(true);
                    this.Silver.SetActive(false);
                    this.Bronze.SetActive(false);
                    break;
                case 1:
                    this.Gold.SetActive(false);
                    this.Silver.SetActive(true);
                    this.Bronze.SetActive(false);
                    break;
                case 2:
                    this.Gold.SetActive(false);
                    this.Silver.SetActive(false);
                    this.Bronze.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps 1 to 9 to fixed names; any other value returns an empty string.
    /// </summary>
    public string DummyFriendsNaming(int ca_uid)
    {
        string fName = string.Empty;

        switch (ca_uid)
        {
            case 1:
                fName = "Gretel";
                break;
            case 2:
                fName = "Oris";
                break;
            case 3:
                fName = "Pete";
                break;
            case 4:
                fName = "Andrew";
                break;
            case 5:
                fName = "Coco";
                break;
            case 6:
                fName = "Teddy";
                break;
            case 7:
                fName = "Bunny";
                break;
            case 8:
                fName = "Jack";
                break;
            case 9:
                fName = "Tiny";
                break;
        }
        return fName;
    }
    #endregion

    #region private methods

    /// <summary>
    /// A missing ImageProfile or null texture is ignored; otherwise the texture is shown and cached
    /// under uidString if that key is absent.
    /// </summary>
    private void SetPhoto(Texture2D texture)
    {
        if (ImageProfile == null || texture == null)
        {
            return;
        }
        ImageProfile.texture = texture;

        // uidString equals the requested fb_uid here, because the GetImage callbacks only call
        // this after checking that.
        if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uidString))
        {
            Singleton<NetworkManager>.Instance.userPictureDictionary.Add(uidString, texture);
        }
    }
    #endregion
}
