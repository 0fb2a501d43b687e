/*
 * Checks when the video-ad button appears, watching an ad with and without the ad service
 * initialized, each of the six rewards, and how long the boosts last. rollReward clicks the ad
 * button until the panel offers the wanted reward number, so each reward test can pick its reward.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class VideoAdTests {
    UIManager ui { get { return UIManager.Instance; } }

    // Rolls the ad panel until it offers the wanted reward.
    void rollReward(int rewardNum) {
        // The reward is asserted only after the second loop, so it holds even if the unconditional
        // click between the loops changed it. 500 tries bound each loop.
        for (int i = 0; i < 500 && ui.videoAdRewardNum != rewardNum; i++) { ui.clickedVideoAdButton(); }
        ui.clickedVideoAdButton();
        for (int i = 0; i < 500 && ui.videoAdRewardNum != rewardNum; i++) { ui.clickedVideoAdButton(); }
        Assert.Equal(rewardNum, ui.videoAdRewardNum);
    }

    [Fact]
    public void VideoAd_ButtonAfterFiveMinutesOfPlayThenWatch() {
        TestScene.start();
        TestScene.endTutorial();
        TestScene.holdEnemies();
        GameManager.Instance.statTimePlayed = 290;
        // 290 s of play plus 125 s is 415, still without the button. 10 s more, for 425, shows it.
        Host.wait(125);
        Assert.False(ui.videoAdButton.activeSelf);
        Host.wait(10);
        Assert.True(ui.videoAdButton.activeSelf);

        Host.run("click clickedVideoAdButton");
        Assert.True(ui.videoAdPanel.activeSelf);
        Assert.False(ui.videoAdButton.activeSelf);
        Assert.True(ui.videoAdWatchButton.activeSelf);
        Assert.Equal("0 / 5 ads", ui.adMilestoneNoProgressText.text);
        // With no ad ready the button does nothing, and the game is not left paused.
        Advertisement.isInitialized = false;
        Host.run("click clickedWatchAdButton");
        Assert.False(ui.gameIsPaused);
        Assert.True(ui.videoAdWatchButton.activeSelf);
        // With the service up, the ad completes within the click: watching ends, collect shows,
        // and the count and milestone text move to 1 of 5.
        Advertisement.isInitialized = true;
        Host.run("click clickedWatchAdButton");
        Assert.False(ui.isWatchingAd);
        Assert.True(ui.videoAdCollectButton.activeSelf);
        Assert.Equal(1, GameManager.Instance.adsWatched);
        Assert.Equal("1 / 5 ads", ui.adMilestoneNoProgressText.text);
    }

    [Fact]
    public void VideoAd_EachRewardPaysAndBoostsRunOut() {
        TestScene.start();
        TestScene.endTutorial();
        // At highest wave 300, reward 2 pays 1,200 gold, reward 3 pays 10 resBps and reward 4 pays
        // 10 gems.
        GameManager.Instance.statHighestWave = 300;
        rollReward(2);
        Host.run("click clickedCollectVideoAdButton");
        Assert.Equal(1200, GameManager.Instance.resGold);
        Assert.False(ui.videoAdPanel.activeSelf);
        rollReward(3);
        Host.run("click clickedCollectVideoAdButton");
        Assert.Equal(10, GameManager.Instance.resBps);
        rollReward(4);
        Host.run("click clickedCollectVideoAdButton");
        Assert.Equal(10, GameManager.Instance.resGems);
        Assert.Equal("10", ui.resGemsText.text);

        // Rewards 0, 1 and 5 together turn on the damage, gold and speed icons, and time runs at
        // 2x.
        rollReward(0);
        Host.run("click clickedCollectVideoAdButton");
        rollReward(1);
        Host.run("click clickedCollectVideoAdButton");
        rollReward(5);
        Host.run("click clickedCollectVideoAdButton");
        Assert.True(ui.videoAdDmgIcon.activeSelf);
        Assert.True(ui.videoAdGoldIcon.activeSelf);
        Assert.True(ui.videoAdSpeedIcon.activeSelf);
        Assert.Equal(2f, Time.timeScale);

        // 2x speed runs 120 real seconds; the boosts count game time, which runs twice as fast.
        Host.wait(61);
        Assert.False(ui.videoAdDmgIcon.activeSelf);
        Assert.False(ui.videoAdGoldIcon.activeSelf);
        Assert.True(ui.videoAdSpeedIcon.activeSelf);
        // At 121 s the speed boost is over, and both the setting and the time scale are back to 1.
        Host.wait(60);
        Assert.False(ui.videoAdSpeedIcon.activeSelf);
        Assert.Equal(1f, GameManager.Instance.settings2xSpeed);
        Assert.Equal(1f, Time.timeScale);
    }
}
