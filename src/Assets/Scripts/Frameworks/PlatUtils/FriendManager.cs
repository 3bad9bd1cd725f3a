/*
 * Loads the player's Facebook friend ids through FacebookManager, sends them to an
 * identity-mapping endpoint, and merges each returned pair into the static Friends map. The map is
 * keyed by the id from each mapping's value. Each newly created SocialFriend for the Facebook
 * service starts its own asynchronous picture and name fetches. Reset clears both the map and the
 * load flag, so the next load call goes back to the network.
 */
using System;
using System.Collections.Generic;
using Velrilix.Library.Web;
using UnityEngine;
using VelrilixServices.LitJson;

    public static class FriendManager
    {
        public const string FacebookServiceReference = "facebook";

        public class SocialFriend
        {
            public readonly string Id;
            /// <summary>
            /// Maps a service name to this friend's id on that service. It starts with one entry,
            /// and AddFriendsFromService can add or overwrite entries later.
            /// </summary>
            public readonly Dictionary<string, string> SocialServiceCredentials;

            private string displayName;

            private Sprite displayAvatar;

            public string DisplayName
            {
                // Empty until the asynchronous name fetch returns. It stays empty if that fetch
                // fails, because no failure handler is passed.
                get { return displayName ?? string.Empty; }
            }

            public Sprite DisplayAvatar
            {
                // Null until the picture fetch succeeds; callers must handle a missing avatar.
                get { return displayAvatar; }
            }

            // An expert can't be contacted for a short time after hanging up fast
            public enum ExpertStatus
            {
                Ready = 0,
                Unavailable,
                InCoolDown,
                UnTagged
            }

            public SocialFriend(string id, string serviceName, string serviceId)
            {
                Id = id;
                SocialServiceCredentials = new Dictionary<string, string>{ { serviceName, serviceId } };

                // Only the Facebook service name starts loading. Any other service leaves the name
                // empty and the avatar null.
                switch (serviceName)
                {
                    case (FacebookServiceReference):
                        LoadDisplayNameAndAvatarForFacebookFriends(serviceId);
                        break;
                }
            }

            private void LoadDisplayNameAndAvatarForFacebookFriends(string fbId)
            {
                FacebookManager.FetchFbProfilePictureUsingBestAuthToken(fbId, texture => 
                {
                    displayAvatar = Gilbert.SpriteFromTexture2D(texture);
                }, 
                /*onFail*/null, 
                SettingsStore.GetInt("facebook_profile_picture_large_px"));
                // Only the first name is kept, and the last name is dropped.
                FacebookManager.FetchFbUserNameUsingBestAuthToken(fbId, (fname, lname) => 
                {
                    displayName = fname;
                });
            }
        }

        private class IdentityMappingResponse
        {
   			[JsonAlias("mappings", false)]
            public readonly Dictionary<string, string> Mappings;

            public static IdentityMappingResponse Parse(string json)
            {
                return JsonMapper.ToObject<IdentityMappingResponse>(json);
            }
        }

        /// <summary>
        /// Set only when the friend-id fetch succeeds. After an error or a timeout it stays false,
        /// so a later call tries again.
        /// </summary>
        private static bool facebookFriendsLoaded = false;
        public static readonly Dictionary<string, SocialFriend> Friends = new Dictionary<string, SocialFriend>();

        private const string ROUTE_SUFFIX = "identityMapping";

        private const string BASE_ROUTE = "/hoth/api";


        public static void Reset()
        {
            Friends.Clear();
            facebookFriendsLoaded = false;
        }

        public static void LoadFacebookFriendsIfAvailable(Action onSuccess = null, Action onFailure = null, Action onTimeout = null)
        {
            // Once loaded, repeat calls report success without any request, even if the mapping
            // request itself had failed.
            if (facebookFriendsLoaded)
            {
                onSuccess.SafeInvoke();
                return;
            }
            FacebookManager.FetchFbFriendsIds(ids =>
            {
                facebookFriendsLoaded = true;
                var analyticsHelper = VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance;
                analyticsHelper.FacebookFriendCount(ids.Count);

                AddFriendsFromService(FacebookServiceReference, ids, onSuccess);
            },
            errorMessage =>
            {
                onFailure.SafeInvoke();
            },
            () => onTimeout.SafeInvoke());
        }

        public static List<SocialFriend> GetFriends(string serviceName = null)
        {
            if (serviceName == null)
            {
                // Returns a copy, so callers can change the list without changing Friends.
                return new List<SocialFriend>(Friends.Values);
            }
            return new List<SocialFriend>(Friends.Values).FindAll(friend => friend.SocialServiceCredentials.ContainsKey(serviceName));
        }

        public static int GetFriendCount(string serviceName)
        {
            return GetFriends(serviceName).Count;
        }

        public static List<string> GetFriendIds(string serviceName)
        {
            return GetFriends(serviceName).Map(friend => friend.Id);
        }

        public static void AddFriendsFromService(string serviceName, List<string> ids, Action callback = null)
        {
            // An empty id list sends no request but still completes through the callback.
            if (ids.IsEmpty())
            {
                callback.SafeInvoke();
                return;
            }

            // For example, "facebook" with ids ["1","2"] gives
            // "/hoth/api/facebook/identityMapping?facebookIds=1&facebookIds=2".
            var idStrings = serviceName + "Ids=";
            WebRequest request = new WebRequest(string.Join("/", new string[]{BASE_ROUTE, serviceName, ROUTE_SUFFIX})
                                                 + "?" + idStrings + string.Join("&"+idStrings, ids.ToArray()),
            (response, req) => 
            {
                // If the request fails or parsing yields null, Friends is left as it was.
                if (response.Success) 
                {
                    IdentityMappingResponse identityMapping = IdentityMappingResponse.Parse(response.ResponseText);

                    if (identityMapping != null)
                    {
                        foreach (var idMap in identityMapping.Mappings)
                        {
                            // An existing friend only gains or updates this service's credential.
                            // A new friend is constructed, which for Facebook also starts the
                            // avatar and name fetches.
                            if (Friends.ContainsKey(idMap.Value))
                            {
                                Friends[idMap.Value].SocialServiceCredentials[serviceName] = idMap.Key;
                            }
                            else
                            {
                                Friends[idMap.Value] = new SocialFriend(idMap.Value, serviceName, idMap.Key);
                            }
                        }
                    }
                }
                // Runs on both success and failure, so the onSuccess passed from
                // LoadFacebookFriendsIfAvailable fires either way.
                callback.SafeInvoke();
            }); 
            request.sendType = VelrilixRequestType.Async;
            WebController.SendRequest(request);
        }
    }
