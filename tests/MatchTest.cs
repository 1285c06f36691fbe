using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTest
{
    static void Press(KeyCode key, int holdFrames = 1)
    {
        Input.SetKey(key, true);
        PlayerLoop.RunFrames(holdFrames);
        Input.SetKey(key, false);
        PlayerLoop.RunFrame();
    }

    static void RunUntil(Func<bool> condition, string what, int maxFrames = 2000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            PlayerLoop.RunFrame();
        Assert.True(condition(), "never reached: " + what);
    }

    static string Points(int tenths) => (tenths / 10m).ToString("0.0", CultureInfo.InvariantCulture);

    // Job 12: a single-player match on a test-registered level, from EnterLevel to the end screen.
    [Fact]
    public void SinglePlayerPlaysTenRoundsToTheEndScreen()
    {
        PlayerLoop.Reset();
        var problems = new List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) problems.Add(text); };
        Application.logMessageReceived += log;
        string save = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "match-test-" + Guid.NewGuid())).FullName;
        try
        {
            Boot.Start(save);
            PlayerLoop.RunFrames(2);
            LevelScene.Register(LevelNames.Aqueduct);

            GameController.instance.EnterLevel(LevelNames.Aqueduct);
            InGameReadyUp readyUp = null;
            RunUntil(() => (readyUp = MenuSystem.instance.GetInGameUIBase()?.activeReadyMenus?.Values.FirstOrDefault()) != null
                && readyUp.playerNameText.text != "", "ready-up");
            Assert.Equal("Player", readyUp.playerNameText.text);
            Assert.Equal("None", readyUp.hatText.text);
            Press(KeyCode.Return);
            Assert.Equal("Ready!", readyUp.readyButtonText.text);

            // Each round the pushed object is shoved 3 units nearer its target (physics is not
            // simulated: the test gives it the velocity a push would) and rests 3 from it, unturned:
            // Aqueduct's score is then 65 (shown 6.5).
            InGameUI ui = null;
            for (int round = 1; round <= 10; round++)
            {
                RunUntil(() => (ui = MenuSystem.instance.GetInGameUI(0)) != null && ui.gameObject.activeInHierarchy
                    && ui.circleRadial.fillAmount == 0f && ui.timerText.text != "" && ui.timerText.text != "60.0", "round " + round + " running");
                Assert.False(readyUp.gameObject.activeInHierarchy);
                Rigidbody pushed = UnityEngine.Object.FindObjectsOfType<LevelDefinition>().Single().GetRoundInstance(round - 1).activePushedObject.myRigidBody;
                pushed.velocity = new Vector3(0f, 0f, 3f);
                PlayerLoop.RunFrames(60);
                pushed.velocity = Vector3.zero;
                PlayerLoop.RunFrame();
                if (round == 1)
                {
                    Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<CharacterMovementTutorial>());
                    Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<PushedPushTutorial>());
                    Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<PushedLockTutorial>());
                }
                Press(KeyCode.Space, 62);
                Assert.Equal(1f, ui.circleRadial.fillAmount);

                RunUntil(() => MenuSystem.instance.ScoreboardActive(), "scoreboard after round " + round);
                GodAnimationPrefab judge = ui.scoreGodParent.GetComponentsInChildren<GodAnimationPrefab>(true).Single();
                Assert.Equal("6.5", judge.scoreText.text);
                ScoreboardRow row = MenuSystem.instance.GetScoreboard().GetComponentsInChildren<ScoreboardRow>().Single();
                Assert.Equal("Player", row.playerName.text.text);
                Assert.Equal(Enumerable.Range(0, 10).Select(i => i < round ? "6.5" : ""), row.scoreCards.Select(c => c.text.text));
                Assert.Equal(Points(65 * round), row.totalText.text.text);
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<PushedLockTutorial>());
                Press(KeyCode.Return);
                Assert.False(MenuSystem.instance.ScoreboardActive());
            }

            EndGameMenu end = null;
            RunUntil(() => (end = MenuSystem.instance.mainCanvas.GetComponentsInChildren<EndGameMenu>().FirstOrDefault()) != null, "end screen", 600);
            PlayerLoop.RunFrames(2);
            EndGameScoreListItem item = end.scoreListParent.GetComponentsInChildren<EndGameScoreListItem>().Single();
            Assert.Equal("Player", item.nameText.text);
            Assert.Equal("65.0", item.scoreText.text);
            Assert.Equal(650, LevelModel.instance.allLevelInfo[LevelNames.Aqueduct].highScores[0].score);
            Assert.Empty(problems);
        }
        finally
        {
            Application.logMessageReceived -= log;
            if (Directory.Exists(save))
                Directory.Delete(save, true);
        }
    }
}
