/*
 * Shows the user's profile picture, a league badge, and hat images and effects. SetUserImage loads
 * the picture only for a Facebook-logged-in user with a uid, taking it from NetworkManager's
 * shared texture cache or requesting it, in which case SetPhoto shows the result and stores it in
 * that cache. Both of its branches then hide all four league badges and, when the device is
 * reachable and the league conditions pass, show the one that matches league_type. The hat methods
 * take a 1-based step where 0 shows nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class UserPicture : Singleton<UserPicture>
{
    public RawImage userPic;
    public GameObject TreasureIcon;

    public GameObject[] leagueObj;

    [Header("OneClear")]
    public GameObject goPivotHatImage;
    public GameObject[] aryHatImages;
    public GameObject goPivotHatFX;
    public GameObject[] aryHatFXs;


    public bool isFirstInit = true;
    /// <summary>
    /// Key into the shared picture cache; it must be set before SetUserImage for a picture to load.
    /// </summary>
    public string uidString { get; set; }

    protected UserPicture() { }

    public void SetActiveHitImagePivot(bool bActive)
    {
        goPivotHatImage.SetActive(bActive);

    } // end setactive

    /// <summary>
    /// step is 1-based: step 2 activates index 1 only, while step 0 or a step past the array end
    /// turns every image off.
    /// </summary>
    public void SetActiveHatImage(int step)
    {
        for (int i = 0; i < aryHatImages.Length; i++)
            aryHatImages[i].SetActive(i == (step - 1));
    }

    public void SetActiveHitFXPivot(bool bActive)
    {
        goPivotHatFX.SetActive(bActive);

    } // end setactive

    /// <summary>
    /// Uses the same 1-based selection as SetActiveHatImage; the sound plays for any non-zero step,
    /// even one past the array end.
    /// </summary>
    public void SetActiveHatFX(int step)
    {
        for (int i = 0; i < aryHatFXs.Length; i++)
            aryHatFXs[i].SetActive(i == (step - 1));

        if (0 != step)
        {
            // A zero-second timer defers the sound to a later UniRx tick, and AddTo disposes the
            // subscription if this GameObject is destroyed before it fires.
            Observable.Timer(TimeSpan.FromSeconds(0))
            .Subscribe(_ =>
            {
                AudioManager.PlayEffect(SoundCommon.ONE_CELAR_LEVEL_BALL);
            })
            .AddTo(gameObject);
        }
    }

    public void SetUserImage()
    {
        if (Singleton<FacebookManager>.Instance.isFBLogin)
        {
            // A null or empty uid leaves both the picture and the league badges unchanged.
            if (uidString != null && uidString != string.Empty)
            {
                // On a cache miss the texture arrives later through SetPhoto; on a hit it is shown
                // at once.
                if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uidString))
                {
                    Singleton<NetworkManager>.Instance.GetImage(uidString, SetPhoto);
                }
                else
                {
                    userPic.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[uidString];
                }

                // Badges are cleared before the reachability check, so an unreachable device shows
                // none.
                leagueObj[0].gameObject.SetActive(false);
                leagueObj[1].gameObject.SetActive(false);
                leagueObj[2].gameObject.SetActive(false);
                leagueObj[3].gameObject.SetActive(false);

                // 인터넷 연결상태가 아니면,
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return;
                }

                // A badge needs the league system on, a game level of at least leagueStartLevel,
                // and league_type not -1; the value is cast to League.Type, and None shows no
                // badge.
                if (Singleton<NetworkManager>.Instance.includeLeague  // 리그 시스템 적용함
                    && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.leagueStartLevel
                    && Singleton<NetworkManager>.Instance.userInfo.league_type != -1  // 리그 정보가 있음. ==> 임의로 -1이면 리그정보 없는거라고 하기로 함.
                    && Singleton<NetworkManager>.Instance.userInfo.league_type != -1)
                {
                    switch ((League.Type)Singleton<NetworkManager>.Instance.userInfo.league_type)
                    {
                        case League.Type.None: break;
                        case League.Type.Bronze:
                            leagueObj[0].gameObject.SetActive(true);
                            break;
                        case League.Type.Silver:
                            leagueObj[1].gameObject.SetActive(true);
                            break;
                        case League.Type.Gold:
                            leagueObj[2].gameObject.SetActive(true);
                            break;
                        case League.Type.Diamond:
                            leagueObj[3].gameObject.SetActive(true);
                            break;
                    }
                }
            }
        }
        else
        {
            // Users without FB login skip the picture but get the same badge handling as above.
            leagueObj[0].gameObject.SetActive(false);
            leagueObj[1].gameObject.SetActive(false);
            leagueObj[2].gameObject.SetActive(false);
            leagueObj[3].gameObject.SetActive(false);

            // 인터넷 연결상태가 아니면,
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return;
            }

            if (Singleton<NetworkManager>.Instance.includeLeague  // 리그 시스템 적용함
            && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.leagueStartLevel
            && Singleton<NetworkManager>.Instance.userInfo.league_type != -1  // 리그 정보가 있음. ==> 임의로 -1이면 리그정보 없는거라고 하기로 함.
            && Singleton<NetworkManager>.Instance.userInfo.league_type != -1)
            {
                switch ((League.Type)Singleton<NetworkManager>.Instance.userInfo.league_type)
                {
                    case League.Type.None: break;
                    case League.Type.Bronze:
                        leagueObj[0].gameObject.SetActive(true);
                        break;
                    case League.Type.Silver:
                        leagueObj[1].gameObject.SetActive(true);
                        break;
                    case League.Type.Gold:
                        leagueObj[2].gameObject.SetActive(true);
                        break;
                    case League.Type.Diamond:
                        leagueObj[3].gameObject.SetActive(true);
                        break;
                }
            }
        }
    } // end function

    /// <summary>
    /// GetImage callback; the texture is shown at once and cached under whatever uidString holds
    /// when the image arrives.
    /// </summary>
    void SetPhoto(Texture2D texture)
    {
        userPic.texture = texture;

        // Only the first texture for a uid is stored; later ones are shown but not cached.
        if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uidString) == false)
        {
            Singleton<NetworkManager>.Instance.userPictureDictionary.Add(uidString, texture);
        }
    } // end
} // end Class
