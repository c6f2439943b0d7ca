/*
 * Plain serializable shapes that JsonUtility fills from Graph API JSON by matching field names: a
 * user with id, name, email and a nested picture, a picture wrapper, and a friends list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{

    [Serializable]
    public class FBUserInfo
    {
        public string id;
        public string name;
        public string email;
        public FBPictureData picture;
    }

    [Serializable]
    public class FBPictureData
    {
        [SerializeField]
        public FBPicture data;
    }

    [Serializable]
    public class FBPicture
    {
        public bool is_silhouette;
        public string url;
    }

    [Serializable]
    public class FBFriends
    {
        [SerializeField]
        public List<FBUserInfo> data;
    }
}
