using System.Collections;
using System.Collections.Generic;
using Com.Velrilix.Platform.Push;
using UnityEngine;
using Velrilix.Library.Web;

// The game's settings for the push library: the game server of the active environment, the player's credentials
// for its requests, and the environment's Firebase project for Android.
public class MillionairePushConfig : IPushConfig
{
	private readonly MonoBehaviour coroutineOwner;
	private readonly Model.Environment environment;

	public MillionairePushConfig(MonoBehaviour coroutineOwner, Model.Environment environment)
	{
		this.coroutineOwner = coroutineOwner;
		this.environment = environment;
	}

	public void StartCoroutine(IEnumerator routine)
	{
		coroutineOwner.StartCoroutine(routine);
	}

	public Dictionary<string, string> GetHeaders()
	{
		var headers = new Dictionary<string, string> { { "X-User-Id", AuthenticationStore.UserId } };
		if (!string.IsNullOrEmpty(WebController.AccessToken))
		{
			headers["Authorization"] = "Bearer " + WebController.AccessToken;
		}
		return headers;
	}

	public string GetBaseUrl()
	{
		return environment.Url;
	}

	public AndroidConfigParams GetAndroidConfigParams()
	{
		return new AndroidConfigParams(environment.FirebaseApiKey, environment.FirebaseMobileSdkAppId, environment.FirebaseProjectNumber,
			environment.FirebaseUrl, environment.FirebaseStorageBucket);
	}
}
