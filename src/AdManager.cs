using System;
using Managers;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads: whether one can be shown, showing it, and the gold a watched one pays. The
/// ad network itself is Unity Ads (UnityEngine.Advertisements), which initializes itself.
/// </summary>
public class AdManager : Manager
{
    #region Serialized data
    /// <summary>
    /// Gold paid for a rewarded video watched to the end.
    /// </summary>
    [ManagerSerializableField]
    private int rewardVideoReward = 0;

    /// <summary>
    /// Unity Ads placement of the rewarded video.
    /// </summary>
    [ManagerSerializableField]
    private string rewardVideoPlacement = "rewardedVideo";
    #endregion

    #region Singleton
    private static object lockObject = new object();
    private static AdManager instance = null;

    public static AdManager Instance
    {
        get
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        // Bundled settings first, weak-field setup last, as every manager does.
                        instance = new AdManager();
                        instance.Load();
                        instance.InitializeWeakFields();
                    }
                }
            }
            return instance;
        }
    }
    #endregion

    public AdManager()
    {
    }

    public override void Deserialize(Managers.Serialization.Deserializer deserializer)
    {
        if (deserializer.EnterField("rewardVideoReward"))
        {
            deserializer.Read(out rewardVideoReward);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("rewardVideoPlacement"))
        {
            deserializer.Read(out rewardVideoPlacement);
            deserializer.ExitField();
        }
    }

    public override void InitializeWeakFields()
    {
        ClearWeakFields();
    }

    public int RewardVideoReward
    {
        get { return rewardVideoReward; }
    }

    /// <summary>
    /// True when the ad network has a rewarded video ready to show.
    /// </summary>
    public bool CanShowRewardVideo()
    {
        return Advertisement.IsReady(rewardVideoPlacement);
    }

    /// <summary>
    /// Shows a rewarded video; the callback gets how it ended (only Finished earns the reward).
    /// Without a ready video the callback gets Failed at once.
    /// </summary>
    public void ShowRewardVideo(Action<ShowResult> callback)
    {
        if (!CanShowRewardVideo())
        {
            Debug.Log("No rewarded video ready");
            if (callback != null)
            {
                callback(ShowResult.Failed);
            }
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = result =>
        {
            if (callback != null)
            {
                callback(result);
            }
        };
        Advertisement.Show(rewardVideoPlacement, options);
    }
}
