/*
 * Wraps the Facebook Unity SDK as a scene singleton that survives scene loads. Initialize and
 * Login start the SDK and a read-permission login, and on success PrepareData requests the
 * player's profile and up to 100 friends through the Graph API. Both responses return to one
 * callback, which tells them apart by a top-level "id" key and fills the static Player and
 * Friends; each profile picture is then downloaded by a coroutine into a texture and a sprite.
 * Other players' pictures are cached as GlobalUser entries in Randoms. Logout clears the cached
 * users and records the disconnect in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Bellaria.AnalyticsSystem;
using Facebook.Unity;

namespace Bellaria.Facebook
{
	public class FacebookUtil : MonoBehaviour
	{
		#region EVENT_HANDLERS
		/// <summary>
		/// Static events raised from the SDK callbacks and coroutines below; each is checked for
		/// null before it is raised, so having no subscriber is allowed.
		/// </summary>
		public delegate void UserInfoReadyEventHandler(User user);
		public static event UserInfoReadyEventHandler OnUserInfoReady;

		public delegate void LoginEventHandler(string facebookId);
		public static event LoginEventHandler OnLogin;

		public delegate void LogoutEventHandler();
		public static event LogoutEventHandler OnLogout;

		public delegate void LoginFailEventHandler(string message);
		public static event LoginFailEventHandler OnLoginFail;

		public delegate void PictureFetchEventHandler(Sprite pictureSprite);
		public static event PictureFetchEventHandler OnPictureReady;

		public delegate void FriendsReadyEventHandler();
		public static event FriendsReadyEventHandler OnFriendsReady;
		#endregion EVENT_HANDLERS

		// Variables
		private static readonly string[] PERMISSIONS = new string[] { "public_profile", "user_friends", "email" };
		private static FacebookUtil _instance;
		/// <summary>
		/// Graph API fields asked for the player; the picture is requested at 80 by 80, the same
		/// size FetchPicture is given for these users.
		/// </summary>
		private const string MY_FIELDS = "id,first_name,last_name,gender,birthday,email,picture.width(80).height(80)";
		/// <summary>
		/// Fields asked for each friend; unlike MY_FIELDS it includes installed and leaves out
		/// email, gender and birthday.
		/// </summary>
		private const string FRIEND_FIELDS = "installed,id,first_name,last_name,picture.width(80).height(80)";
		private static List<User> _friends = new List<User>();
		/// <summary>
		/// Other players' picture entries added by AddGlobalUser, kept to at most 100 by dropping
		/// the oldest.
		/// </summary>
		private static List<GlobalUser> _randoms = new List<GlobalUser>();
		private const string DISCONNECTED = "DISCONNECTED";
		private const string TRUE = "TRUE";
		private const string FALSE = "FALSE";
		private static bool _connected;
		public const string FACEBOOK_AVATAR_ID = "FACEBOOK";

        /// <summary>
        /// Found lazily with FindObjectOfType and then cached; it is null if no FacebookUtil is in
        /// the scene, and Initialize and Login hand its callbacks to the SDK, so they need one.
        /// </summary>
        public static FacebookUtil instance
		{
			get
			{
				if (_instance == null) _instance = FindObjectOfType<FacebookUtil>();
				return _instance;
			}
		}

		void Awake()
		{
			// Keeps the object across scene loads so the SDK callbacks and picture coroutines
			// started on it keep running.
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Persisted in PlayerPrefs as a TRUE or FALSE string, so it outlives the session, and a
		/// missing key reads as false. In this class only Logout writes it, always with true.
		/// </summary>
		public static bool DisconnectedBefore
		{
			get
			{
				bool result = false;
				if (PlayerPrefs.GetString(DISCONNECTED, FALSE) == TRUE)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			private set
			{
				if (value == true)
				{
					PlayerPrefs.SetString(DISCONNECTED, TRUE);
				}
				else
				{
					PlayerPrefs.SetString(DISCONNECTED, FALSE);
				}
			}
		}

		public static User Player { get; private set; }

		public static List<User> Friends
		{
			get
			{
				return _friends;
			}

			private set
			{
				_friends = value;
			}
		}

		public static List<GlobalUser> Randoms
		{
			get
			{
				return _randoms;
			}

			private set
			{
				_randoms = value;
			}
		}

		public static bool PlayerProfilePictureReady
		{
			get
			{
				bool result = false;
				if (Player != null && Player.SpritePicture != null)
				{
					result = true;
				}
				return result;
			}
		}

		/// <summary>
		/// Set to true by the login and init callbacks and to false by Logout; it is not read from
		/// FB.IsLoggedIn.
		/// </summary>
		public static bool Connected
		{
			get
			{
				return _connected;
			}

			private set
			{
				_connected = value;
			}
		}

		public static bool Initialized
		{
			get
			{
				return FB.IsInitialized;
			}
		}

		/// <summary>
		/// Set in PrepareData from the current access token; PopulateUser compares response ids
		/// against it to tell the player from friends.
		/// </summary>
		public static string FacebookId { get; private set; }

        /// <summary>
        /// Must run before Login, which starts nothing unless the SDK is initialized; InitCallback
        /// handles a session that is already logged in.
        /// </summary>
        public static void Initialize()
        {
            FB.Init(instance.InitCallback);
        }

		/// <summary>
		/// The analytics event is sent before the initialized check, so it goes out even when the
		/// SDK is not ready; in that case no login starts and no event is raised.
		/// </summary>
		public static void Login()
		{
			if (!FB.IsLoggedIn)
			{
				CustomAnalyticEvents.SendCustomData("SocialEvent", "connect", "facebook");
				if (FB.IsInitialized)
				{
					FB.LogInWithReadPermissions(PERMISSIONS, instance.LoginCallback);
				}
			}
			else
			{
				Debug.Log("You're already logged in!");
			}
		}

		/// <summary>
		/// Connected is cleared and the caches emptied before OnLogout is raised, so handlers see
		/// the logged-out state. Outside an initialized, logged-in session it only logs an error.
		/// </summary>
		public static void Logout()
		{
			if (FB.IsInitialized && FB.IsLoggedIn)
			{
				Connected = false;

				FB.LogOut();
				Player = null;
				Randoms.Clear();
				Friends.Clear();
				DisconnectedBefore = true;

				if (OnLogout != null)
				{
					OnLogout();
				}
			}
			else
			{
				Debug.LogError("You're not logged in!");
			}
		}

		/// <summary>
		/// Runs when FB.Init completes; for a session kept from an earlier login it loads the data
		/// and raises OnLogin without a login dialog. The picture event fires here only if a sprite
		/// already exists; otherwise FetchPicture raises it when the download ends.
		/// </summary>
		private void InitCallback()
		{
			if (FB.IsLoggedIn)
			{
				Connected = true;
				PrepareData();

				if (OnLogin != null)
					OnLogin(FacebookId);

				if (Player != null && Player.SpritePicture != null && OnPictureReady != null)
				{
					OnPictureReady(Player.SpritePicture);
				}
			}
		}

		/// <summary>
		/// Connected is set whenever the SDK reports a logged-in state, but data is loaded and
		/// OnLogin raised only when the result has no error and carries a user id. On failure, a
		/// null result gets a fixed message.
		/// </summary>
		private void LoginCallback(ILoginResult result)
		{
			if (FB.IsLoggedIn)
			{
				Connected = true;
				if (string.IsNullOrEmpty(result.Error) && result.AccessToken != null && !string.IsNullOrEmpty(result.AccessToken.UserId))
				{
					PrepareData();

					if (OnLogin != null)
						OnLogin(FacebookId);
				}
				FB.ActivateApp();
			}
			else
			{
				if (OnLoginFail != null)
				{
					if (result != null)
					{
						OnLoginFail(result.Error);
					}
					else
					{

						OnLoginFail("Something went wrong when logging in to facebook...");
					}
				}
			}
		}

		/// <summary>
		/// FacebookId has to be set before the requests go out, because PopulateUser uses it to
		/// route the /me response into Player. Both responses share FacebookProfilesCallback and
		/// may arrive in either order.
		/// </summary>
		private void PrepareData()
		{
			FacebookId = AccessToken.CurrentAccessToken.UserId;
			FB.API("/me?fields=" + MY_FIELDS, HttpMethod.GET, FacebookProfilesCallback);
			FB.API("/me/friends?limit=100&fields=" + FRIEND_FIELDS, HttpMethod.GET, FacebookProfilesCallback);
		}

		/// <summary>
		/// The new entry is appended before PopulateGlobalUser runs, and that method looks up the
		/// newest entry with this id, so the download goes to the new one. Once the list passes 100
		/// the oldest is removed; the 101st add drops index 0.
		/// </summary>
		public GlobalUser AddGlobalUser(string facebookId, int pictureSize, GlobalUser.PictureFetchEventHandler handler = null)
		{
			GlobalUser newGlobalUser = new GlobalUser();
			newGlobalUser.FBId = facebookId;
			if (handler != null)
			{
				newGlobalUser.OnUserPictureReady += handler;
			}
			Randoms.Add(newGlobalUser);
			if (Randoms.Count > 100)
			{
				Randoms.RemoveAt(0);
			}
			PopulateGlobalUser(facebookId, pictureSize);
			return newGlobalUser;
		}

		/// <summary>
		/// A response with a top-level id is the player's profile, and Player is created first so
		/// PopulateUser can fill it. Any other response is read as a friends list, and each entry
		/// in its data list becomes a new User in Friends. Parse errors, such as a missing key, are
		/// caught and logged.
		/// </summary>
		private void FacebookProfilesCallback(IGraphResult result)
		{
			if (result.Error != null && result.Error.Length > 0)
			{
				Debug.Log("Failed to get Facebook profile(s). Error: " + result.Error);
			}
			else
			{
				try
				{
					IDictionary<string, object> data = result.ResultDictionary;
					string id = null;

					if (global::Facebook.Unity.Utilities.TryGetValue(data, "id", out id))
					{
						if (Player == null)
						{
							Player = new User();
						}

						PopulateUser(data as Dictionary<string, object>);
						if (OnUserInfoReady != null)
							OnUserInfoReady(Player);
					}
					else
					{
						if (Friends == null)
						{
							Friends = new List<User>();
						}
						List<object> dataList;
						if (global::Facebook.Unity.Utilities.TryGetValue(data, "data", out dataList))
						{
							Debug.Log("Got friends, count: " + dataList.Count);
							foreach (Dictionary<string, object> friendData in dataList)
							{
								User newUser = PopulateUser(friendData);
								Debug.Log(newUser.FirstName);
							}

							if (OnFriendsReady != null)
								OnFriendsReady();
						}
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("Failed to parse Facebook profile. Error: " + ex.Message + "\nStacktrace: " + ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Expects a single profile with an id and a picture.data.url, and hands it to the
		/// dictionary overload of PopulateGlobalUser.
		/// </summary>
		private void FacebookGlobalProfileCallback(IGraphResult result)
		{
			if (result.Error != null && result.Error.Length > 0)
			{
				Debug.Log("Failed to get Facebook picture. Error: " + result.Error);
			}
			else
			{
				try
				{
					IDictionary<string, object> data = result.ResultDictionary;
					PopulateGlobalUser(data as Dictionary<string, object>);
				}
				catch (Exception ex)
				{
					Debug.LogError("Failed to parse Facebook profile. Error: " + ex);
				}
			}
		}

		/// <summary>
		/// Finds the newest cached entry with this id. Duplicate ids are possible, and only the
		/// newest gets the picture.
		/// </summary>
		private GlobalUser PopulateGlobalUser(string facebookId, int size = 80)
		{
			string fbId = facebookId;
			GlobalUser user = Randoms.Where(x => x.FBId == fbId).LastOrDefault();

			// For id 42 and size 50 this ends in /42/picture?width=50&height=50. The coroutine
			// downloads it into the entry found above.
			string url = "http://graph.facebook.com/" + facebookId + "/picture?width=" + size + "&height=" + size;

			StartCoroutine(FetchPicture(user, url, size));
			return user;
		}

		/// <summary>
		/// Uses the first cached entry with the id, whereas the string overload uses the newest,
		/// and it always fetches at size 80.
		/// </summary>
		private GlobalUser PopulateGlobalUser(Dictionary<string, object> data)
		{
			string fbId = (string)data["id"];
			GlobalUser user = Randoms.Where(x => x.FBId == fbId).FirstOrDefault();

			Dictionary<string, object> picture = data["picture"] as Dictionary<string, object>;
			Dictionary<string, object> pictureData = picture["data"] as Dictionary<string, object>;
			string value;
			if (global::Facebook.Unity.Utilities.TryGetValue(pictureData, "url", out value))
			{
				StartCoroutine(FetchPicture(user, value, 80));
			}
			return user;
		}

		/// <summary>
		/// An id equal to FacebookId fills the existing Player, which FacebookProfilesCallback has
		/// already created; any other id adds a new User to Friends. Names, email, gender and
		/// birthday are copied only when present, but a missing picture key throws.
		/// </summary>
		private User PopulateUser(Dictionary<string, object> data)
		{
			string fbId = (string)data["id"];
			User user = null;

			if (fbId == FacebookId)
			{
				user = Player;
			}
			else
			{
				user = new User();
				Friends.Add(user);
			}
			user.FBId = fbId;

			string value;
			if (global::Facebook.Unity.Utilities.TryGetValue(data, "first_name", out value))
			{
				user.FirstName = value;
			}
			if (global::Facebook.Unity.Utilities.TryGetValue(data, "last_name", out value))
			{
				user.LastName = value;
			}
			if (global::Facebook.Unity.Utilities.TryGetValue(data, "email", out value))
			{
				user.Email = value;
			}
			if (global::Facebook.Unity.Utilities.TryGetValue(data, "gender", out value))
			{
				user.Gender = value;
			}
			if (global::Facebook.Unity.Utilities.TryGetValue(data, "birthday", out value))
			{
				user.Birthday = value;
			}

			Dictionary<string, object> picture = data["picture"] as Dictionary<string, object>;
			Dictionary<string, object> pictureData = picture["data"] as Dictionary<string, object>;
			if (global::Facebook.Unity.Utilities.TryGetValue(pictureData, "url", out value))
			{
				StartCoroutine(FetchPicture(user, value, 80));
			}
			return user;
		}

		/// <summary>
		/// Polls the request once per frame until it is done. On success PictureReady builds the
		/// sprite, and if this user is the logged-in player OnPictureReady is raised as well. An
		/// exception sets the empty avatar sprite instead, and the request is disposed after either
		/// branch.
		/// </summary>
		private IEnumerator FetchPicture(GlobalUser user, string url, int size)
		{
			WWW fetchPicture = new WWW(url);
			while (!fetchPicture.isDone)
			{
				yield return null;
			}
			try
			{
				if (string.IsNullOrEmpty(fetchPicture.error))
				{
					// LoadImageIntoTexture replaces the texture contents with the decoded image;
					// the size passed here also sets the sprite rectangle in PictureReady.
					user.Picture = new Texture2D(size, size);
					fetchPicture.LoadImageIntoTexture(user.Picture);
					user.PictureReady(size);

					if (FB.IsLoggedIn && user.FBId == AccessToken.CurrentAccessToken.UserId)
					{
						if (Player.SpritePicture != null && OnPictureReady != null)
							OnPictureReady(user.SpritePicture);
					}
				}
				else
				{
					Debug.LogError("Failed to fetch picture for " + user.FBId + ". Error: " + fetchPicture.error);
				}
			}
			catch (Exception e)
			{
				Debug.Log(e.Message + "\n" + e.StackTrace);
				user.SpritePicture = AvatarManager.instance.EmptyPlayerAvatar;
			}
			fetchPicture.Dispose();
		}
	}

	/// <summary>
	/// Profile fields copied from the Graph response by PopulateUser.
	/// </summary>
	public class User : GlobalUser
	{
		public string FirstName;
		public string LastName;
		public string Email;
		public string Gender;
		public string Birthday;
	}

	/// <summary>
	/// One Facebook id with its downloaded picture; objects that ask for the picture before it
	/// arrives wait in imageCache.
	/// </summary>
	public class GlobalUser
	{
		public string FBId;

		public Texture2D Picture;
		public Sprite SpritePicture;

		private List<object> imageCache = new List<object>();

		public delegate void PictureFetchEventHandler(Sprite pictureSprite);
		public event PictureFetchEventHandler OnUserPictureReady;

		/// <summary>
		/// Does nothing while Picture is null. Otherwise the sprite covers size by size pixels from
		/// the texture's bottom-left corner, with its pivot at that corner. OnUserPictureReady is
		/// then raised, and each queued object is passed to LoadPicture again before the queue is
		/// emptied.
		/// </summary>
		public void PictureReady(int size)
		{
			if (Picture != null)
			{
				SpritePicture = Sprite.Create(Picture, new Rect(0, 0, size, size), Vector2.zero);
				SpritePicture.name = FacebookUtil.FACEBOOK_AVATAR_ID;

				if (OnUserPictureReady != null)
				{
					OnUserPictureReady(SpritePicture);
				}

				foreach (object o in imageCache)
				{
					LoadPicture(o);
				}
				imageCache.Clear();
			}
		}

		/// <summary>
		/// Until both the texture and the sprite exist, the object is queued and false is returned.
		/// After that, an Image gets its sprite set, a Sprite or Texture2D returns true, and any
		/// other type returns false.
		/// </summary>
		public bool LoadPicture(object imageObject)
		{
			if (Picture != null && SpritePicture != null)
			{
				if (imageObject is Sprite)
				{
					imageObject = SpritePicture;
					return true;
				}
				else if (imageObject is Image)
				{
					(imageObject as Image).sprite = SpritePicture;
					return true;
				}
				else if (imageObject is Texture2D)
				{
					imageObject = Picture;
					return true;
				}
				return false;
			}
			imageCache.Add(imageObject);
			return false;
		}
	}
}
