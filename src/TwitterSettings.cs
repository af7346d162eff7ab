/// <summary>Twitter Settings  </summary>
public class TwitterSettings : UnityEngine.ScriptableObject
{
  #region Singleton
  
  /// <summary>インスタンス  </summary>
  private static TwitterSettings instance;
  
  private static string TwitterSettingPath = "Resources";
  private static string TwitterSettingsAssetName = "TwitterSettings";
  private static string TwitterSettingsAssetExtension = ".asset";
  
  private static TwitterSettings Instance
  {
    get
    {
      // Loaded lazily on first access and kept in the static field for later calls.
      if (instance == null)
      {
        // Resources.Load takes the asset name without its extension; the as-cast gives null if
        // nothing by that name is a TwitterSettings.
        instance = UnityEngine.Resources.Load(TwitterSettingsAssetName) as TwitterSettings;
        if (instance == null)
        {
          // Without a saved asset, an unsaved in-memory instance is made, so its two keys stay
          // empty.
          instance = UnityEngine.ScriptableObject.CreateInstance<TwitterSettings>();
        }
      }
      return instance;
    }
  }
  #endregion  

  /// <summary>コンシューマーキー </summary>
  [UnityEngine.SerializeField]
  public string CONSUMER_KEY = string.Empty;
  
  /// <summary>コンシューマーシークレット </summary>
  [UnityEngine.SerializeField]
  public string CONSUMER_SECRET = string.Empty;  
}
