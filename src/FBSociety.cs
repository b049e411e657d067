/*
 * Wraps the Facebook SDK for login, logout, a publish-permission login, a read of the user's posts
 * and link sharing. Start initializes the SDK or, if it is already initialized, only activates the
 * app. OnInitComplete then logs in automatically when debugLogin is set. Login outcomes go to the
 * optional impl listener and the saved player data. status and lastResponse keep the latest
 * outcome text, which is only printed.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;

public class FBSociety : MonoBehaviour
{

	private string status = string.Empty;
	private string lastResponse = string.Empty;

	/// <summary>
	/// Optional listener, told of each login outcome through fbLogin(success, userId), with an
	/// empty ID on failure.
	/// </summary>
	public IFBSociety impl;
	/// <summary>
	/// When true, finishing initialization calls Login(null) if no user is logged in.
	/// </summary>
	public bool debugLogin = false;

	void Start()
	{
		// FB.Init runs only once per app run; later Starts just record an app activation.
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(OnInitComplete, OnHideUnity);
		}
		else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	void OnInitComplete()
	{
		status = "Success - Check log for details";
		lastResponse = "Success Response: OnInitComplete Called\n";
		string logMessage = string.Format(
			"OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
			FB.IsLoggedIn,
			FB.IsInitialized);

		print("status = " + status);
		print("lastResponse = " + lastResponse);
		print(logMessage);
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}

		if (FB.IsLoggedIn)
		{
			Debug.Log("already login !!");
		}
		else if (debugLogin)
		{
			Login(null);
		}
	}

	/// <summary>
	/// Called by the SDK when its UI hides or shows the game; it only records and prints the state.
	/// </summary>
	void OnHideUnity(bool isGameShown)
	{
		status = "Success - Check log for details";
		lastResponse = string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown);
		print("status = " + status);
		print("lastResponse = " + lastResponse);
		print("Is game shown: " + isGameShown);
	}

	/// <summary>
	/// Acts as a toggle: if a user is already logged in this logs out and returns, and the callback
	/// is not called.
	/// </summary>
	public void Login(System.Action callback)
	{
		if (FB.IsLoggedIn)
		{
			Logout();
			return;
		}

		List<string> permsISeek = new List<string>();
		permsISeek.Add("public_profile");
		permsISeek.Add("user_friends");


		FB.LogInWithReadPermissions(permsISeek, (ILoginResult result) =>
		{
			Debug.Log("LoginCallback");
			// The result is read in this order: an error first, then a cancel, detected because no
			// user is logged in, and otherwise success.
			if (result.Error != null)
			{
				lastResponse = "Error Response:\n" + result.Error;
				if (impl != null)
				{
					impl.fbLogin(false, string.Empty);
				}
				// The message box appears only on an error, not on a cancel.
				MsgControlUI.s_MsgControlUI.setMsg("Error", false);
				Debug.LogError(result.Error);
			}
			else if (!FB.IsLoggedIn)
			{
				lastResponse = "Login cancelled by Player";
				if (impl != null)
				{
					impl.fbLogin(false, string.Empty);
				}
			}
			else
			{
				Debug.Log("Logged in with ID: " + AccessToken.CurrentAccessToken.UserId + "\nGranted Permissions: " + Facebook.Unity.Utilities.ToCommaSeparateList(AccessToken.CurrentAccessToken.Permissions));
				if (impl != null)
				{
					impl.fbLogin(true, AccessToken.CurrentAccessToken.UserId);
				}
				// Saves the user ID from the result's token; Logout clears it to an empty string.
				// The callback runs only after a successful login.
				PlayerSaveData.s_PlayerData.FBUserID = result.AccessToken.UserId;
				if (callback != null)
					callback();
			}
		});

	}

	public void Logout()
	{
		FB.LogOut();
		PlayerSaveData.s_PlayerData.FBUserID = string.Empty;
	}


	public void PublishLogin()
	{
		List<string> permsISeek = new List<string>();
		permsISeek.Add("publish_actions");

		// The result only reaches HandleResult; it is not passed to impl and nothing is saved.
		FB.LogInWithPublishPermissions(permsISeek, HandleResult);

	}

	public void OnClickPostButton()
	{

		// Reads the user's posts with a GET request; nothing is posted, and the response only goes
		// to HandleResult.
		FB.API("me/posts", HttpMethod.GET, HandleResult);

	}

	/// <summary>
	/// The checks run in this order: null, error text, cancel, raw text, empty. So a cancelled
	/// result that also carries an error counts as an error.
	/// </summary>
	void HandleResult(IResult result)
	{
		if (result == null)
		{
			lastResponse = "Null Response\n";
			print(lastResponse);
			return;
		}

		if (!string.IsNullOrEmpty(result.Error))
		{
			status = "Error - Check log for details";
			lastResponse = "Error Response:\n" + result.Error;
			print(result.Error);
		}
		else if (result.Cancelled)
		{
			status = "Cancelled - Check log for details";
			lastResponse = "Cancelled Response:\n" + result.RawResult;
			print(result.RawResult);
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			status = "Success - Check log for details";
			lastResponse = "Success Response:\n" + result.RawResult;
			print(result.RawResult);
		}
		else
		{
			lastResponse = "Empty Response\n";
			print(lastResponse);
		}
	}


	/// <summary>
	/// Chooses one of two store listings by a substring of Application.identifier; an identifier
	/// matching neither gets the first listing.
	/// </summary>
	string AndroidStoreURL
	{
		get
		{
			if (Application.identifier.Contains("welroro"))
			{
				return "https://play.google.com/store/apps/details?id=com.welroro.riseofnationfaith";
			}
			else if (Application.identifier.Contains("galrorix"))
			{
				return "https://play.google.com/store/apps/details?id=com.galrorix.riseofnationfaith";
			}
			else
			{
				return "https://play.google.com/store/apps/details?id=com.welroro.riseofnationfaith";
			}
		}
	}

	/// <summary>
	/// Uses the same identifier test as AndroidStoreURL, with the same fallback to the first
	/// listing.
	/// </summary>
	string IosStoreURL
	{
		get
		{
			if (Application.identifier.Contains("welroro"))
			{
				return "https://itunes.apple.com/us/app/rise-of-nation-faith/id1291816144";
			}
			else if (Application.identifier.Contains("galrorix"))
			{
				return "https://itunes.apple.com/us/app/rise-of-nation-faith/id1308926455";
			}
			else
			{
				return "https://itunes.apple.com/us/app/rise-of-nation-faith/id1291816144";
			}
		}
	}

	/// <summary>
	/// Shares the Android store link. An empty imgUrl sends no picture, while a malformed one makes
	/// the Uri constructor throw before anything is shared.
	/// </summary>
	public void FBFeedShare(string title, string description = "", string imgUrl = "", FacebookDelegate<IShareResult> FBFeedShareCallback = null)
	{
		FB.ShareLink(
			new System.Uri(AndroidStoreURL),
			title,
			description,
			string.IsNullOrEmpty(imgUrl) ? null : new System.Uri(imgUrl),
			FBFeedShareCallback
		);
	}
}
