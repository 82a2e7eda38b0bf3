/*
 * Persistent singleton that tracks the player's rank against RankLevels, where each entry gives a
 * rank, the XP needed to reach it and its badge. AddXp adds to the saved XP and then runs
 * CalculateRank, which promotes and saves. PlayerRank is a cached copy of SaveData's rank, first
 * read three seconds after Start and refreshed after each rank check, and the getters read that
 * copy. It also schedules a reminder notification when the app pauses and cancels all
 * notifications when it resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class XPManager : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first instance to wake; later copies destroy themselves.
    /// </summary>
    public static XPManager Instance { get; private set; }                    // Singleton Instance

    // Reference for Player Rank /////
    public Rank PlayerRank;
    /// <summary>
    /// Order matters: entry x + 1 is the rank after entry x, and its RequiredXP is the cost of
    /// reaching it from x.
    /// </summary>
    public XPLevels[] RankLevels;
    //////////////////////////////////

    private int RequiredXP;
    /// <summary>
    /// rankName, TempRank and Badge hold the last result, which is returned again when no case or
    /// entry matches.
    /// </summary>
    private string rankName;

    private XPLevels TempRank;
    private Sprite Badge;

    private void Awake()
    {
		// If there's more than one of me, dispose of me
		if (XPManager.Instance != null)
        {
			// Any later copy is removed at once, so the first instance keeps Instance and its
			// state.
			DestroyImmediate(gameObject);
			return;
		}
        
		// Singleton-ize me
		Instance = this;
        
		// Don't destroy me when switching scenes
		DontDestroyOnLoad(gameObject);
	}

    /// <summary>
    /// Builds a notification that fires _fireAfterSec seconds after the current local time, tagged
    /// through UserInfo with a "data" key for when it is opened.
    /// </summary>
    private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
        System.Collections.IDictionary _userInfo    = new System.Collections.Generic.Dictionary<string, string>
        {
            { "data", "reminder_military" },
        };

        CrossPlatformNotification.iOSSpecificProperties _iOSProperties              = new CrossPlatformNotification.iOSSpecificProperties
                                                                                    {
                                                                                        HasAction   = true,
                                                                                        AlertAction = "Battle Now !"
                                                                                    };

        CrossPlatformNotification.AndroidSpecificProperties _androidProperties      = new CrossPlatformNotification.AndroidSpecificProperties
                                                                                    {
                                                                                        ContentTitle    = "Military Battle Simulator",
                                                                                        TickerText      = "Commander ! Your army needs you !",
                                                                                        LargeIcon       = "icon.png",
                                                                                    };

        // create notification
        CrossPlatformNotification _notification             = new CrossPlatformNotification
                                                            {
                                                                AlertBody          	= "Commander ! Your army needs you !",
                                                                FireDate            = System.DateTime.Now.AddSeconds(_fireAfterSec),
                                                                RepeatInterval      = _repeatInterval,
                                                                UserInfo            = _userInfo,
                                                                SoundName           =  "Sound.wav",
                                                                iOSProperties       = _iOSProperties,
                                                                AndroidProperties   = _androidProperties
                                                            };

        return _notification;
    }

    private void Start()
    {
        // Invoked by name, so renaming GetPlayerRank would make this call find no method.
        Invoke("GetPlayerRank", 3f);

        // Alert, badge and sound types are registered before any notification is scheduled.
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert |
                                                                    NotificationType.Badge |
                                                                    NotificationType.Sound);
    }

    private void OnApplicationPause(bool pauseState)
    {
        if (pauseState)
        {
            // 21600 seconds is six hours. A new reminder is scheduled on every pause, with no
            // repeat, and cancelled when the app comes back.
            CrossPlatformNotification _notification             = CreateNotification(21600, eNotificationRepeatInterval.NONE);
            NPBinding.NotificationService.ScheduleLocalNotification(_notification);
        }
        else
        {
            NPBinding.NotificationService.CancelAllLocalNotification();
        }
    }

    /// <summary>
    /// Copies the saved rank into the cached PlayerRank.
    /// </summary>
    private void GetPlayerRank()
    {
        PlayerRank = SaveData.Instance.CurrentRank;
    }

    /// <summary>
    /// When XP exceeds the next requirement, the surplus carries over; when it equals it, XP
    /// becomes 0. GetPlayerRank updates PlayerRank, so the next loop pass can promote again.
    /// Example: next costs 200 then 300 with XP 600 give XP 400 and then XP 100, two ranks up. At
    /// the last rank nothing changes, but progress is still saved.
    /// </summary>
    private void CalculateRank()
    {
        for (int x = 0; x < RankLevels.Length; x++)
        {
            if (PlayerRank == RankLevels[x].LevelRank)
            {
                if (x != RankLevels.Length - 1)
                {
                    if (SaveData.Instance.XP > RankLevels[x + 1].RequiredXP)
                    {
                        SaveData.Instance.XP -= RankLevels[x + 1].RequiredXP;
                        SaveData.Instance.CurrentRank = RankLevels[x + 1].LevelRank;
                    }
                    else
                    {
                        if (SaveData.Instance.XP == RankLevels[x + 1].RequiredXP)
                        {
                            SaveData.Instance.XP = 0;
                            SaveData.Instance.CurrentRank = RankLevels[x + 1].LevelRank;
                        }
                    }
                }

                GSF_SaveLoad.SaveProgress();
                GetPlayerRank();
            }
        }
    }

    /// <summary>
    /// Returns the next rank's requirement. Example: at entry 2 it returns
    /// RankLevels[3].RequiredXP. At the last rank, or with no match, it returns the previously
    /// cached value, which is 0 at first.
    /// </summary>
    public int GetRequiredXP()
    {
        for (int x = 0; x < RankLevels.Length; x++)
        {
            if (PlayerRank == RankLevels[x].LevelRank)
            {
                if (x != RankLevels.Length - 1)
                    RequiredXP = RankLevels[x + 1].RequiredXP;
            }
        }

        return RequiredXP;
    }

    /// <summary>
    /// Rank changes happen immediately, inside CalculateRank.
    /// </summary>
    public void AddXp(int Amount)
    {
        SaveData.Instance.XP += Amount;
        CalculateRank();
    }

    /// <summary>
    /// A rank outside these ten cases returns the previous name, which is null at first.
    /// </summary>
    public string GetRankName()
    {
        switch (PlayerRank)
        {
            case Rank.One:
                rankName = "SECOND LIEUTENANT";
                break;
            case Rank.Two:
                rankName = "FIRST LIEUTENANT";
                break;
            case Rank.Three:
                rankName = "CAPTAIN";
                break;
            case Rank.Four:
                rankName = "MAJOR";
                break;
            case Rank.Five:
                rankName = "LIEUTENANT COLONEL";
                break;
            case Rank.Six:
                rankName = "BRIGADIER GENERAL";
                break;
            case Rank.Seven:
                rankName = "MAJOR GENERAL";
                break;
            case Rank.Eight:
                rankName = "LIEUTENANT GENERAL";
                break;
            case Rank.Nine:
                rankName = "GENERAL";
                break;
            case Rank.Ten:
                rankName = "GENERAL OF THE ARMY";
                break;
        }

        return rankName;
    }

    /// <summary>
    /// When entries share a rank, the last match wins; with no match, the previous result comes
    /// back.
    /// </summary>
    public XPLevels GetPlayerRankUI()
    {
        for (int x = 0; x < RankLevels.Length; x++)
        {
            if (RankLevels[x].LevelRank == PlayerRank)
            {
                TempRank = RankLevels[x];
            }
        }

        return TempRank;
    }

    /// <summary>
    /// Looks up any rank, not only the player's; BattlePlacement and InfantryButton use it for
    /// badges.
    /// </summary>
    public Sprite GetRankBadge(Rank GetRank)
    {
        for (int x = 0; x < RankLevels.Length; x++)
        {
            if (RankLevels[x].LevelRank == GetRank)
            {
                Badge = RankLevels[x].RankIcon;
            }
        }

        return Badge;
    }
}
