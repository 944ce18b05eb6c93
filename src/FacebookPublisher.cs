/*
 * Publishes the score to the user's feed through the Windows Phone Facebook plugin. Start sets the
 * app id and creates the wrapper object the library needs. CheckSessionValidOnFacebookResponse
 * then either logs in first or extends the existing token. Both routes end in PushFacebookRequest,
 * whose post reports Success or Error through the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Prime31.WinPhoneSocialNetworking;

public class FacebookPublisher : Singleton<FacebookPublisher> 
{		
	const string appSecret = "YOUR_FACEBOOK_APP_SECRET";
	const string appId = "YOUR_FACEBOOK_APP_ID";
	
	Action<FacebookResult, string> callback;
	
	private void Start()
	{			
		FacebookAccess.applicationId = appId;			
		
		// make sure the GameObject has a wrapper to handle our API calls/callbacks
		if( !GameObject.Find( "WinPhoneFacebook" ) )
		{
			var go = new GameObject( "WinPhoneFacebook" );
			var wrapper = go .AddComponent<MonoBehaviourGUI>();
			
			Facebook.instance.prepareForMetroUse( go, wrapper );
		}      
	}
	
	private void CheckSessionValidOnFacebookResponse(bool validOnFacebook)
	{		
		if(!validOnFacebook)
		{			
			LoginToFacebook();
		}
		else
		{			
			// A null expiry from the token extension counts as failure, and nothing is posted.
			Facebook.instance.extendAccessToken(appId, appSecret, expire =>
				{
					if(expire != null)
					{
						PushFacebookRequest();
					}
					else
					{
						callback(FacebookResult.Error, "Expire date is null");
						return;
					}
				});
		}
	}
	
	private void LoginToFacebook()
	{
		string[] permissions = new string[]{"publish_actions", "publish_stream"};
		
		FacebookAccess.login("http://studio.example/Supremacy.aspx", appSecret, permissions, LoginResponse);
	}
	
	private void LoginResponse(string token, Exception error) 
	{
		if(error != null)
		{
			
			callback(FacebookResult.Error, error.Message);
			return;
		}
		
		PushFacebookRequest();
	}
	
	private void PushFacebookRequest()
	{
		// The feed post carries the filled score message, link, name, picture and a localized
		// caption read from the string resources.
		var parameters = new Dictionary<string, object>()
		{
			{ "message", GetFacebookMessage() },
			{ "link", "http://studio.example/Supremacy.aspx" },
			{ "name", "Supremacy" },
			{ "picture", "http://studio.example/resources/facebook_logo/SupremacyLogo.png" },
			{ "caption", Singleton<Strings>.Instance.StringsResources["facebookCaption"] }
		};
		
		Facebook.instance.post( "me/feed", parameters, CompletionHandler );
	}
	
	private void CompletionHandler(string error, object result)
	{
		// On error the session is logged out before the error text is passed on.
		if(error != null)
		{			
			FacebookAccess.logout();
			
			callback(FacebookResult.Error, error);
			return;
		}
		
		callback(FacebookResult.Success, null);
	}
	
	private string GetFacebookMessage()
	{
		var message = Singleton<Strings>.Instance.StringsResources["facebookMessage"];
		return message.Replace("[points]", (Singleton<GameState>.Instance.Points + Singleton<SceneState>.Instance.Points).ToString());
	}
}
