/*
 * Posts a score message with a link and image and keeps the caller's callback. The completion
 * handler then reports Error with the text, after logging out, or Success.
 */
using System;

public class FacebookAndroidPublisher : Singleton<FacebookAndroidPublisher> 
{			
	private Action<FacebookResult, string> callback;
	
	public static string screenshotFilename = "someScreenshot.png";
	
	public void PublishOnFacebook(Action<FacebookResult, string> resultCallback)
	{
		this.callback = resultCallback;
		
		Facebook.instance.postMessageWithLinkAndLinkToImage(GetFacebookMessage(), "http://studio.example/Supremacy.aspx", "Supremacy", "http://studio.example/resources/facebook_logo/SupremacyLogo.png", "Supremacy", CompletionHandler);
		
	}
	
	private void CompletionHandler(string error, object result)
	{
		if(error != null)
		{			
			FacebookAndroid.logout();
			
			callback(FacebookResult.Error, error);
			return;
		}
		
		callback(FacebookResult.Success, null);
		
		callback = null;
	}
	
	private string GetFacebookMessage()
	{
		var message = Singleton<Strings>.Instance.StringsResources["facebookMessage"];
		// Fills the [points] placeholder with the sum of both point totals, e.g. 1200 overall plus
		// 300 in this scene gives 1500.
		return message.Replace("[points]", (Singleton<GameState>.Instance.Points + Singleton<SceneState>.Instance.Points).ToString());
	}
}
