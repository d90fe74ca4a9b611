/*
 * Wraps the NativeShare plugin to share a texture or localized text with an invite link, then
 * forwards the result to the caller. The completion handler is subscribed only while the component
 * is enabled. A Shared, Sent or Unknown result fires Notifier.UseShare before the caller's
 * callback runs. Only the latest completeAction is kept, so starting another share first replaces
 * the earlier callback.
 */
using UnityEngine;
using System;
using System.Text;

using EventMission;


public sealed class NativeShareManager : Singleton<NativeShareManager>
{
    private const string StringTitleKey = "";
    private const string StringContextKey = "Common_Description_Share_Function_Normal_01";

    public Texture2D[] m_texture;

    Action<NativeShare.SharingResult> onComplete;

    public NativeShareManager()
    {
    }

    void OnEnable()
    {
        NativeShare.OnShareCompleted += OnShareCompleted;
    }

    void OnDisable()
    {
        NativeShare.OnShareCompleted -= OnShareCompleted;
    }

    /// <summary>
    /// Other results skip the notifier but still reach the caller's callback.
    /// </summary>
    void OnShareCompleted(NativeShare.SharingResult result)
    {
        Debug.Log("OnShareCompleted Callback: " + result);

        switch (result)
        {
            case NativeShare.SharingResult.Unknown:
            case NativeShare.SharingResult.Shared:
            case NativeShare.SharingResult.Sent:
                {
                    Notifier.UseShare.Invoke();
                }
                break;
        }

        if (onComplete != null)
        {
            onComplete(result);
        }
    }

    // 공유하기
    public void ShareTexture(Action<NativeShare.SharingResult> completeAction)
    {
        // Both titles stay empty, and the texture is chosen at random; Random.Range with ints
        // excludes the upper bound, so the index stays in range as long as m_texture is not empty.
        string strSocialTitle = "";
        string strSMSTitle = "";

        onComplete = completeAction;

        int randomIndex = UnityEngine.Random.Range(0, m_texture.Length);
        Texture2D tempTexture = m_texture[randomIndex];
        NativeShare.ShareTexture(tempTexture, strSocialTitle, strSMSTitle, string.Empty);
    }

    /// <summary>
    /// Uses the localized keyMsg text plus the link as both the social and the SMS text.
    /// </summary>
    public void ShareTexture(Action<NativeShare.SharingResult> completeAction, Texture2D texture, string keyTitle, string keyMsg)
    {
        string strSocialTitle = MakeMessageContext(keyMsg);
        string strSMSTitle = strSocialTitle;

        onComplete = completeAction;

        NativeShare.ShareTexture(texture, strSocialTitle, strSMSTitle, string.Empty);
    }

    public void ShareText(Action<NativeShare.SharingResult> completeAction)
    {
        string strSocialTitle = MakeMessageContext();
        string strSMSTitle = strSocialTitle;

        onComplete = completeAction;
        NativeShare.ShareText(strSocialTitle, strSMSTitle, string.Empty);
    }

    /// <summary>
    /// Builds the text as the localized string, a space, then the link; because the link string
    /// starts with a space, the two are separated by two spaces.
    /// </summary>
    private string MakeMessageContext()
    {
        string strOutContext = "";
        string strLink = " https://share-link.example/invite";

        StringBuilder strContext = new StringBuilder();
        strContext.AppendFormat("{0} {1}", Singleton<LocaleManager>.Instance.GetStr(StringContextKey), strLink);

        Debug.Log(strContext.ToString());

        strOutContext = strContext.ToString();
        return strOutContext;
    }

    /// <summary>
    /// Same format as the parameterless overload, but localizes the caller's key.
    /// </summary>
    private string MakeMessageContext(string keyMsg)
    {
        string strOutContext = "";
        string strLink = " https://share-link.example/invite";

        StringBuilder strContext = new StringBuilder();
        strContext.AppendFormat("{0} {1}", Singleton<LocaleManager>.Instance.GetStr(keyMsg), strLink);

        Debug.Log(strContext.ToString());

        strOutContext = strContext.ToString();

        return strOutContext;
    }
}
