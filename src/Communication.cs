/*
 * Static wrappers that call native iOS functions for sharing and in-app purchase. On any other
 * platform each wrapper does nothing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Communication
{
    #region iOS
    /// <summary>
    /// "__Internal" binds to functions linked statically into the iOS player, so these externs
    /// resolve only in iOS builds.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void Obj_ShareToFacebook();

    [DllImport("__Internal")]
    private static extern void Obj_ShareToWechat();

    [DllImport("__Internal")]
    private static extern void Obj_InAppPurchase(string productID);
    #endregion

    #region public
    /// <summary>
    /// The platform check keeps non-iOS players from calling an extern that has nothing behind it.
    /// </summary>
    public static void ShareToFacebook()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Obj_ShareToFacebook();
        }
    }

    public static void ShareToWechat()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Obj_ShareToWechat();
        }
    }

    public static void InAppPurchase(string productID)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Obj_InAppPurchase(productID);
        }
    }

    #endregion
}
