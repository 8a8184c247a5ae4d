using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the Android activity to log in at start; a callback result other than "0", or a login call
/// that fails, shows the Str button to retry.
/// </summary>
public class Test : MonoBehaviour
{
    public Button Str;
    private void Start()
    {
        if (HasApi.Instance.Scripts)
        {
            HasApi.Instance.SetActives(gameObject, false);
            return;
        }
        OnClick();
        Str.gameObject.SetActive(false);
        Java_Login();
    }
    private void OnClick()
    {
        Str.onClick.AddListener(() =>
        {
            Java_Login();
        });
    }


    private void Java_Login()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("login");
        }
        catch (Exception)
        {
            Str.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Takes its name from the native side, which sends the login result back to this object by
    /// message.
    /// </summary>
    private void loginCallback(string _content)
    {
        CheckLoginResult(ref _content);
    }
    private void CheckLoginResult(ref string value)
    {
        // The "Come from:" prefix is stripped before comparing, so a callback of "Come from:0"
        // counts as "0".
        value = Regex.Replace(value, "Come from:", "");
        if (value == "0")
        {
            HasApi.Instance.Scripts = true;
            HasApi.Instance.SetActives(gameObject, false);
            return;
        }
        Str.gameObject.SetActive(true);
    }
    private void OnGUI()
    {
    }
}
