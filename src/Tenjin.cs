using UnityEngine;
using System.Collections.Generic;

public static class Tenjin {
	public static BaseTenjin getInstance(string apiKey){
		if (!_instances.ContainsKey(apiKey)){
			_instances.Add(apiKey, createTenjin(apiKey, null));
		}
		return _instances[apiKey];
	}
    public static BaseTenjin getInstance(string apiKey, string sharedSecret)
    {
        string key = apiKey + "." + sharedSecret;
        if (!_instances.ContainsKey(key))
        {
            _instances.Add(key, createTenjin(apiKey, sharedSecret));
        }
        return _instances[key];
    }

    private static BaseTenjin createTenjin(string apiKey, string sharedSecret){
        GameObject go = new GameObject("Tenjin");
        go.hideFlags = HideFlags.HideAndDontSave;
        GameObject.DontDestroyOnLoad(go);
        BaseTenjin instance;
		#if UNITY_EDITOR_OSX || UNITY_ANDROID
			instance = go.AddComponent<AndroidTenjin>();
		#elif UNITY_IOS
			instance = go.AddComponent<iOSTenjin>();
		#else
        instance = go.AddComponent<AndroidTenjin>();
		#endif
        if (sharedSecret != null)
        {
            instance.Init(apiKey, sharedSecret);
        }
        else
        {
            instance.Init(apiKey);
        }
        return instance;
	}

	public delegate void DeferredDeeplinkDelegate (Dictionary<string, string> deferredLinkData);
	private static Dictionary<string, BaseTenjin> _instances = new Dictionary<string, BaseTenjin>();
}
