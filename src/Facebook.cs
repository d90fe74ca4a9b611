#pragma warning disable 0219
#pragma warning disable 0414

using UnityEngine;
using Facebook.Unity;
using DG.Tweening;
using System.Collections.Generic;

#region User Data
[System.Serializable]
public class FBPermissionStatusPair
{
    public string permission;
    public string status;
}

[System.Serializable]
public class FBPermission
{
    public List<FBPermissionStatusPair> data;
}
#endregion

#region event data
public class FB_Request
{
    public string request;
    public string[] to;
}

public class FB_Friends
{
    public FB_Friends_Data[] data;
}

public class FB_Friends_Data
{
    public string name;
    public string id;
    public string first_name;
    public FB_Friends_Picture picture;
}

public class FB_Friends_Picture
{
    public FB_Friends_Pictrue_Data data;
}

public class FB_Friends_Pictrue_Data
{
    public bool is_silhouette;
    public string url;
}

#endregion

#region event
public class JandiConnectInfo
{
    public string title;
    /// <summary>
    /// Typed as object, so a value of any type can be attached beside the title.
    /// </summary>
    public object description;

    public JandiConnectInfo(string _t, object _d)
    {
        title = _t;
        description = _d;
    }
}

public class JandiAppEvent
{
    public string body;
    public string connectColor;
    public List<JandiConnectInfo> connectInfo;
}
#endregion

[System.Serializable]
public class c_Iap
{
    public string Payload;
}
