// Stand-in for the Prime31 Facebook plug-ins, a sign-in and publishing service that is not here:
// a plain stand-in. It posts nothing; it says what it would post and completes, with success
// unless a test has set the error that the next post completes with.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Facebook
{
    public static readonly Facebook instance = new Facebook();

    /// <summary>Set by a test: the next post completes with this error.</summary>
    public string nextError;

    private void Complete(string what, Action<string, object> completionHandler)
    {
        Debug.Log("Facebook stand-in would post: " + what);
        var error = nextError;
        nextError = null;
        completionHandler(error, error == null ? "posted" : null);
    }

    public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
    {
        Complete(message + " " + link, completionHandler);
    }

    public void prepareForMetroUse(GameObject gameObject, MonoBehaviour wrapper) { }

    public void extendAccessToken(string appId, string appSecret, Action<DateTime?> completionHandler)
    {
        completionHandler(DateTime.Now.AddDays(60));
    }

    public void post(string graphPath, Dictionary<string, object> parameters, Action<string, object> completionHandler)
    {
        Complete(graphPath + " " + parameters["message"], completionHandler);
    }
}

public static class FacebookAndroid
{
    public static void logout() { Debug.Log("Facebook stand-in: logged out"); }
}

namespace Prime31
{
    public class MonoBehaviourGUI : MonoBehaviour { }
}

namespace Prime31.WinPhoneSocialNetworking
{
    public static class FacebookAccess
    {
        public static string applicationId;

        public static void login(string redirectUrl, string appSecret, string[] permissions, Action<string, Exception> completionHandler)
        {
            completionHandler("stand-in token", null);
        }

        public static void logout() { Debug.Log("Facebook stand-in: logged out"); }
    }
}
