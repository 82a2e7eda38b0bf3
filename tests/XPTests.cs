/*
 * Checks XPManager's promotion arithmetic, its delayed read of the saved rank, its single-instance
 * rule and the reminder it schedules on pause. Tests add XP through the manager, then compare its
 * rank with SaveData and with a reload from disk.
 */
using System;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class XPTests : GameTest
{
    /// <summary>
    /// Ranks Two, Three and Four need 100, 250 and 500 more XP, and any excess carries over: 130
    /// promotes once and leaves 30, while 860 promotes three times and leaves 10.
    /// </summary>
    [Theory]
    [InlineData(60, Rank.One, 60)]
    [InlineData(100, Rank.Two, 0)]
    [InlineData(130, Rank.Two, 30)]
    [InlineData(100 + 250 + 500 + 10, Rank.Four, 10)]
    public void XpPromotesAtTheNextRanksRequiredXpCarriesTheRestAndIsSaved(int amount, Rank rank, int left)
    {
        Open(false);
        XPManager.Instance.AddXp(amount);

        Assert.Equal((rank, rank, left), (XPManager.Instance.PlayerRank, SaveData.Instance.CurrentRank, SaveData.Instance.XP));
        SaveData.Instance = new SaveData();
        GSF_SaveLoad.LoadProgress();
        Assert.Equal((rank, left), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));
    }

    [Fact]
    public void AtTheTopRankXpOnlyGrows()
    {
        Save(0, 10, Rank.Ten);
        Open(false);
        EngineLoop.Run(3);
        // At rank ten, adding 5000 to 10 gives 5010 with no promotion.
        XPManager.Instance.AddXp(5000);

        Assert.Equal((Rank.Ten, 5010), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));
    }

    [Fact]
    public void TheRankIsReadFromTheSaveThreeSecondsAfterStartAndTheAnswersFollowIt()
    {
        Save(0, 40, Rank.Three);
        PlacementScene.Build(false, 1);
        // XPManager starts in the first of these frames.
        EngineLoop.Run(3);
        // After three frames the manager still reports rank one, because it has not yet read the
        // save.
        Assert.Equal(Rank.One, XPManager.Instance.PlayerRank);

        EngineLoop.Frame();
        XPManager xp = XPManager.Instance;
        Assert.Equal(Rank.Three, xp.PlayerRank);
        // At rank three the required XP is 500, the amount needed to reach rank four.
        Assert.Equal(("CAPTAIN", "Badge Three", 500), (xp.GetRankName(), xp.GetRankBadge(xp.PlayerRank).name, xp.GetRequiredXP()));
        Assert.Equal(Rank.Three, xp.GetPlayerRankUI().LevelRank);
    }

    [Fact]
    public void ASecondXpManagerDestroysItself()
    {
        Open(false);
        XPManager first = XPManager.Instance;
        XPManager second = new GameObject("XPManager").AddComponent<XPManager>();

        // Unity's == reports a destroyed object as null, so this confirms the second manager
        // removed itself.
        Assert.True(second == null);
        Assert.Same(first, XPManager.Instance);
    }

    [Fact]
    public void TypesAreRegisteredAtStartAndEachPauseSchedulesOneReminderSixHoursAheadThatResumeCancels()
    {
        NotificationService service = NPBinding.NotificationService;
        service.RegisteredTypes = NotificationType.None;
        Open(false);
        Assert.Equal(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound, service.RegisteredTypes);

        // Taking the time before pausing gives the lower bound for the fire date.
        DateTime now = DateTime.Now;
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        // Resuming cancels the reminder that the first pause scheduled.
        Assert.Empty(service.Scheduled);
        EngineLoop.Pause(true);

        CrossPlatformNotification reminder = service.Scheduled.Single();
        Assert.InRange(reminder.FireDate, now.AddHours(6), DateTime.Now.AddHours(6));
        Assert.Equal(eNotificationRepeatInterval.NONE, reminder.RepeatInterval);
    }
}
