/*
 * Drives a VK demo scene through the shared VkApi instance: Start logs the user in or reuses a
 * live session, and public methods send API requests. Each request's callback checks its error
 * field before touching the response, then either logs the result or passes the request to
 * GlobalErrorHandler. The friends request fills the friends list and labels one FriendManager per
 * friend. It then downloads each friend's photo through the Downloader found in Start, with the
 * manager passed as custom data so the finished download updates the right one. OnDestroy removes
 * the VkApi event handlers added here.
 */
using UnityEngine; 
using System.Collections.Generic; 
using com.playGenesis.VkUnityPlugin;

public class VKMain : MonoBehaviour { 
    public Downloader d;
	public List<VKUser> friends = new List<VKUser>();
	
    // Use this for initialization 
    void Start () { 
        // The Downloader sits on the VkApi object; Get3FriendsDataFromVk needs this field, so
        // Start must have run first.
        d = VkApi.VkApiInstance.gameObject.GetComponent<Downloader>();
        
        if (VkApi.VkApiInstance.IsUserLoggedIn)
        {
            onLogin();
        }
        else
        {
            // The handler is subscribed before Login is called, so the LoggedIn event isn't
            // missed.
            VkApi.VkApiInstance.LoggedIn += onLogin;
            VkApi.VkApiInstance.Login();
        }
    }
    
    public void Login()
    {
        VkApi.VkApiInstance.Login();
    }
    public void Logout()
    {
        VkApi.VkApiInstance.Logout();
        // These are set on the shared settings after logging out, so they take effect on the next
        // Login.
        VkApi.VkSetts.forceOAuth = true;
        VkApi.VkSetts.revoke = true;
    }
    
    public void GetUserInfo()
    {
        VkApi.VkApiInstance.Call(new VKRequest()
        {
            url = "users.get",
            CallBackFunction = onGetUserInfo
        });
    }
    
    public void JoinGroup()
    {
        VkApi.VkApiInstance.Call(new VKRequest()
        {
            url = "groups.join?group_id=100000001",
            CallBackFunction = onJoinGroup
        });
    }

    public void JoinPlatformGroup()
    {
        VkApi.VkApiInstance.Call(new VKRequest()
        {
            url = "groups.join?group_id=100000002",
            CallBackFunction = onJoinGroup
        });
    }
    
    public void Invite()
    {
        VkApi.VkApiInstance.Call(new VKRequest()
        {
            url = "apps.sendRequest?user_id=100000003&text='Привет! Заходи в игру!'&type=invite",
            CallBackFunction = onInvite
        });
    }
    private void onInvite(VKRequest arg1)
    {
        if (arg1.error != null)
        {
            Debug.Log(arg1.error.error_msg); 
            return;
        }

        Debug.Log(arg1.response); 
        
    }
    private void onJoinGroup(VKRequest arg1)
    {
        if (arg1.error != null)
        {
            Debug.Log(arg1.error.fullJson); 
            return;
        }

        Debug.Log(arg1.response); 
        
    }
    
    private void onLogin()
    {
        // Runs on every login; the handler is removed first so it is subscribed once.
        VkApi.VkApiInstance.LoggedOut -= onLogout;
        VkApi.VkApiInstance.LoggedOut += onLogout;
        // A token with less than 120 left by TokenValidFor's measure starts a new Login. With 90
        // left it logs in again; with 300 left it does nothing.
        if (VKToken.TokenValidFor() < 120)
        {
            Login();
        }
    }
    
    void onLogout()
    {
    }

    void OnDestroy()
    {
        // The API object outlives this scene, so its events let go of this component.
        VkApi.VkApiInstance.LoggedIn -= onLogin;
        VkApi.VkApiInstance.LoggedOut -= onLogout;
    }

    private void onGetUserInfo(VKRequest arg1)
    {
        if (arg1.error != null)
        {
            FindObjectOfType<GlobalErrorHandler>().Notification.Notify(arg1);
            return;
        }

        Debug.Log(arg1.response);
        
    }
    
    public void Get3FriendsDataFromVk()
    {
        // Asks for at most three friends of the current token's user, with photo_200, which is
        // used below as each image URL.
        VKRequest request = new VKRequest(){url = "friends.get?user_id="+VkApi.CurrentToken.user_id+"&count=3&fields=photo_200", CallBackFunction = OnGet3FriendsCompleted};
        VkApi.VkApiInstance.Call(request);
    }
    
    void OnGet3FriendsCompleted(VKRequest arg1)
    {
        if (arg1.error != null)
        { 
            FindObjectOfType<GlobalErrorHandler>().Notification.Notify(arg1);
            return;
        }
                
        // The reply is expected as an object whose response member holds an items array; any other
        // shape throws at these casts.
        Dictionary<string, object> json = com.playGenesis.VkUnityPlugin.MiniJSON.Json.Deserialize(arg1.response) as Dictionary<string, object>;
        Dictionary<string, object> innerDict = (Dictionary<string, object>)json["response"];
        
        List<object> items = (List<object>)innerDict["items"];
        
        // Each call starts the list again, so it holds this answer's friends alone.
        friends.Clear();
        foreach (object obj_res in items) 
        {
            friends.Add(VKUser.Deserialize(obj_res));
        }

        for (int i = 0; i < friends.Count; i++)
        {
            // The i-th FriendManager in this array shows the i-th friend.
            FriendManager[] Managers = FindObjectsOfType<FriendManager>();
            // The target manager is read back from CustomData[0], set in the request below, when
            // that download finishes.
            System.Action<DownloadRequest> onDownloaded = delegate(DownloadRequest downloadRequest)
            {
                FriendManager manager = (FriendManager) downloadRequest.CustomData[0];
                manager.setUpImage(downloadRequest.DownloadResult.texture);
            };
            Managers[i].t.text = friends[i].first_name + " " + friends[i].last_name;
            Managers[i].friend = friends[i];
            
            DownloadRequest req = new DownloadRequest() { url = friends[i].photo_200, onFinished = onDownloaded, CustomData = new object[] { Managers[i] } };
            d.download(req);
        }
    }

    public void Back()
    {
        // Loading another level replaces this scene, so OnDestroy here runs and unhooks the VkApi
        // events.
        Application.LoadLevel("StarterScene");
    }
} 
