/*
 * End-to-end checks of the example level's jobs. Each test loads the level through Level or Play,
 * feeds keys with Engine.SetKey or Play.Press, advances simulated time with Engine.Step and
 * Engine.Run, then reads the scene back through Play's lookups of live objects, components and
 * named children. Player movement, grabbing, pushing, kid patrols, the cue board, scoring and the
 * level's start, end and reload are each covered, most of them from the first Enter onwards.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, from the start, through the example's level.</summary>
public class JobTests
{
    /// <summary>
    /// Child searches the view and its descendants depth first and takes the first transform with
    /// that name, so these helpers read the cue's label text, its bar's position and its fill
    /// colour.
    /// </summary>
    private static string Label(ScriptCueView view) => Play.Child(view, "Label").GetComponent<TextMeshProUGUI>().text;
    private static RectTransform Bar(ScriptCueView view) => (RectTransform)Play.Child(view, "Bar");
    private static Color Fill(ScriptCueView view) => Play.Child(view, "Fill").GetComponent<Image>().color;

    [Fact]
    public void EnterWhilePromptShowsStartsTheLevelOnce()
    {
        // One step after loading lets the prompt appear; no Enter has been pressed yet, so the
        // director must still be idle.
        Level.Load();
        Engine.Step();
        Assert.True(Play.Named("Prompt").activeSelf);
        Assert.False(Play.Find<TaskDirector>().IsRunning);

        // Enter, 0.3 s of show, then Enter again: ShowTime above 0.3 only holds if the first press
        // started the show and the second did not restart it at 0.
        Play.Press(KeyCode.Return);
        Engine.Run(0.3f);
        Play.Press(KeyCode.Return);

        TaskDirector director = Play.Find<TaskDirector>();
        Assert.False(Play.Named("Prompt").activeSelf);
        Assert.True(director.IsRunning);
        Assert.True(director.ShowTime > 0.3f, "a second Enter must not begin the show again");
        // Triggers keeps every trigger in order, so a single Open also proves the curtain was not
        // opened twice.
        Assert.Equal(new[] { "Open" }, Play.Named("Curtain").GetComponent<Animator>().Triggers);
        Assert.Equal(0, Play.Find<ScoreManager>().TotalScore);
    }

    [Fact]
    public void BoardShowsCuesInLanesMovesThemUpAndRemovesThemOnceFailed()
    {
        Level level = Play.Start();
        // At 2.5 s of show the board holds three cues, read back in LiveObjects order: the dragon,
        // an intermission that shows its label but no icon, and the princess.
        Engine.Run(2.5f);
        ScriptCueView[] views = Play.All<ScriptCueView>();
        Assert.Equal(new[] { "dragon", "Intermission", "princess" }, views.Select(Label));
        Assert.True(level.Costumes.TryGet("dragon", out CostumeDefinition dragon));
        Assert.Same(dragon.icon, Play.Child(views[0], "Icon").GetComponent<Image>().sprite);
        Assert.False(Play.Child(views[1], "Icon").GetComponent<Image>().enabled);
        // The same x puts the dragon and the intermission in one lane and the princess in another;
        // the icon sits 16 units above its bar, checked to 3 decimals.
        Assert.Equal(Bar(views[0]).anchoredPosition.x, Bar(views[1]).anchoredPosition.x);
        Assert.NotEqual(Bar(views[0]).anchoredPosition.x, Bar(views[2]).anchoredPosition.x);
        float y = Bar(views[0]).anchoredPosition.y;
        Assert.Equal(y + 16f, ((RectTransform)Play.Child(views[0], "Icon")).anchoredPosition.y, 3);

        // At 6.8 s of show the dragon bar has moved up from y, the cue has failed and its fill has
        // turned to the red tint.
        Engine.Run(4.3f);
        Assert.True(Bar(views[0]).anchoredPosition.y > y, "bars move up with show time");
        Assert.Equal(CueState.Failed, views[0].Cue.state);
        Assert.Equal(new Color(1f, 0.4f, 0.4f, 0.9f), Fill(views[0]));

        // Another 2.5 s carries the failed bar past the top line, while the intermission's view
        // must still exist.
        Engine.Run(2.5f);
        Assert.True(views[0] == null, "a failed cue's view is removed once past the top line");
        Assert.True(views[1] != null);
    }

    [Fact]
    public void MoveSpeedsUpFacesTheKeyAndStopsOnRelease()
    {
        Level level = Play.Start();
        float startX = Play.Player.position.x;
        Rigidbody body = Play.Player.GetComponent<Rigidbody>();

        // Holding D for a full second must reach exactly MovementSpeed along +x, to 2 places, and
        // turn the player to face +x.
        Engine.SetKey(KeyCode.D, true);
        Engine.Run(1f);
        Assert.Equal(level.PlayerConfig.MovementSpeed, body.linearVelocity.x, 2);
        Assert.Equal(1f, Play.Player.forward.x, 2);

        // Half a second after release the player has settled; the next 0.2 s must not move it at
        // all, and it keeps facing +x.
        Engine.SetKey(KeyCode.D, false);
        Engine.Run(0.5f);
        float stoppedX = Play.Player.position.x;
        Engine.Run(0.2f);
        Assert.True(stoppedX > startX + 1f);
        Assert.Equal(stoppedX, Play.Player.position.x);
        Assert.Equal(1f, Play.Player.forward.x, 2);
    }

    [Fact]
    public void GrabTheLoosePartThenReleaseItOntoAKid()
    {
        Play.Start();
        // Read before the grab, while the mask still has no parent.
        CostumePart mask = Play.LooseMask;

        // A tenth of a second with E held grabs the mask, parents it to HoldPoint and sets the
        // hand's IsHolding bool.
        Engine.SetKey(KeyCode.E, true);
        Engine.Run(0.1f);
        Assert.True(mask.IsHeld);
        Assert.Same(Play.Named("HoldPoint").transform, mask.transform.parent);
        Assert.True(Play.Hand.Bools["IsHolding"]);

        // With the kid 1.2 ahead and waiting, releasing E and stepping twice fits the mask on the
        // kid's maskAnchor and records the dragon id in its Mask slot; the hand shows Raise then
        // Release and stops holding.
        KidController kid = Play.KidInFrontOfPlayer(1.2f);
        Engine.SetKey(KeyCode.E, false);
        Engine.Step();
        Engine.Step();
        Assert.True(mask.IsEquipped);
        Assert.Same(kid.GetComponent<Mannequin>().maskAnchor, mask.transform.parent);
        Assert.Equal("dragon", kid.Data.WornParts[BodyPart.Mask]);
        Assert.Equal(new[] { "Raise", "Release" }, Play.Hand.Triggers);
        Assert.False(Play.Hand.Bools["IsHolding"]);
    }

    [Fact]
    public void KidsSpawnInsideTheAreaThenWaitAndPatrolInsideIt()
    {
        // Only Level.Load and no Enter, so kids spawn and patrol without the show running; the
        // three spawn points must all differ.
        Level.Load();
        Engine.Run(0.1f);
        KidController[] kids = Play.All<KidController>();
        Assert.Equal(new[] { "Kid_Ada", "Kid_Ben", "Kid_Cleo" }, kids.Select(k => k.name));
        Vector3[] spawned = kids.Select(k => k.transform.position).ToArray();
        Assert.Equal(3, spawned.Distinct().Count());

        // After 6 s every kid has left its spawn point; spawn and current points lie at y 0 within
        // x −8 to 4 and z −5 to 5, the same ranges that OtherStrategiesGiveNavMeshPoints derives
        // from its area.
        Engine.Run(6f);
        for (int i = 0; i < kids.Length; i++)
        {
            Vector3 p = kids[i].transform.position;
            Assert.NotEqual(spawned[i], p);
            foreach (Vector3 q in new[] { spawned[i], p })
            {
                Assert.InRange(q.x, -8f, 4f);
                Assert.InRange(q.z, -5f, 5f);
                Assert.Equal(0f, q.y);
            }
        }
    }

    [Fact]
    public void PushShovesTheKidAlongThePlayersFacingThenItPatrolsAgain()
    {
        Play.Start();
        KidController kid = Play.KidInFrontOfPlayer(1.2f);
        float z = kid.transform.position.z;

        // One F press and 0.4 s move the kid 1.9 to 2.3 along z with x kept at 0, so the push
        // follows the line the kid was placed on, the player's facing.
        Play.Press(KeyCode.F);
        Engine.Run(0.4f);
        Assert.Equal(new[] { "Push" }, Play.Hand.Triggers);
        Assert.InRange(kid.transform.position.z - z, 1.9f, 2.3f);
        Assert.Equal(0f, kid.transform.position.x, 3);
        Assert.True(kid.Agent.isStopped, "after the push it idles and waits");

        // Within 4.5 s more the kid has started moving again.
        Vector3 pushedTo = kid.transform.position;
        Engine.Run(4.5f);
        Assert.NotEqual(pushedTo, kid.transform.position);
    }

    [Fact]
    public void TheSpaceHotkeyEntryScoresAgainstTheRunningCue()
    {
        Play.Start();
        // At 3.5 s the dragon cue is open; Space makes the debug hotkey report an entry, and one
        // step later the score, its text and the cue's green fill all show the hit.
        Engine.Run(3.5f);
        Play.Press(KeyCode.Space);
        Engine.Step();

        ScoreManager score = Play.Find<ScoreManager>();
        ScriptCueView dragon = Play.All<ScriptCueView>()[0];
        Assert.True(score.TotalScore > 100);
        Assert.Equal(score.TotalScore.ToString(), Play.Named("Score").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(CueState.Resolved, dragon.Cue.state);
        Assert.Equal(new Color(0.4f, 1f, 0.4f, 0.9f), Fill(dragon));
    }

    [Fact]
    public void AKidEnteringTheStageIsReportedOnceAndScored()
    {
        Play.Start();
        Engine.Run(3.5f);
        // Subscribed only now, so only entries from the warps below are collected; all three
        // dragon parts make the kid a full match.
        var entries = new List<string>();
        Play.Find<StageEntryDetector>().OnStageEntry += e => entries.Add(e.kidId);
        KidController kid = Play.All<KidController>()[0];
        foreach (BodyPart part in new[] { BodyPart.Mask, BodyPart.Torso, BodyPart.Legs })
        {
            kid.Data.SetCostumePart(part, "dragon");
        }

        // Onto the stage at x 7, off to the centre, back on, then a crate with a box collider
        // placed beside it: out of all this exactly one entry, with the id Ada, must be reported.
        kid.Agent.Warp(new Vector3(7f, 0f, 0f));
        Engine.Step();
        kid.Agent.Warp(new Vector3(0f, 0f, 0f));
        Engine.Step();
        kid.Agent.Warp(new Vector3(7f, 0f, 0f));
        var crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();
        crate.transform.position = new Vector3(7f, 0.5f, 2f);
        Engine.Step();

        Assert.Equal(new[] { "Ada" }, entries);
        Assert.True(Play.Find<ScoreManager>().TotalScore > 100);
    }

    [Fact]
    public void LevelEndClosesTheCurtainAndReloadsAndBackspaceReloadsAtOnce()
    {
        // Backspace must reload within the Press itself: the LevelManager found before it compares
        // equal to null right after, and the prompt shows again.
        Play.Start();
        Engine.Run(1f);
        LevelManager first = Play.Find<LevelManager>();
        Play.Press(KeyCode.Backspace);
        Assert.True(first == null, "Backspace reloads at once");
        Assert.True(Play.Named("Prompt").activeSelf);

        // From Enter, 20.3 s reaches the level end: the curtain gets Close after Open, the board
        // empties, the director stops and the prompt is back.
        Play.Press(KeyCode.Return);
        Engine.Run(20.3f);
        LevelManager second = Play.Find<LevelManager>();
        Assert.Equal(new[] { "Open", "Close" }, Play.Named("Curtain").GetComponent<Animator>().Triggers);
        Assert.Empty(Play.All<ScriptCueView>());
        Assert.False(Play.Find<TaskDirector>().IsRunning);
        Assert.True(Play.Named("Prompt").activeSelf, "the prompt shows again when the level ends");

        // 2.3 s later the scene has reloaded: the old LevelManager is gone, the score text reads 0
        // and the new curtain has no triggers yet.
        Engine.Run(2.3f);
        Assert.True(second == null, "the scene reloads 2 s after the level end");
        Assert.True(Play.Named("Prompt").activeSelf);
        Assert.Equal("0", Play.Named("Score").GetComponent<TextMeshProUGUI>().text);
        Assert.Empty(Play.Named("Curtain").GetComponent<Animator>().Triggers);
    }

    [Fact]
    public void OtherStrategiesGiveNavMeshPoints()
    {
        Level.Load();
        // Centre (−2, 1, 0) and size (12, 2, 10) span x −8 to 4 and z −5 to 5; every point must
        // also come back at floor height y 0.
        var area = new Bounds(new Vector3(-2f, 1f, 0f), new Vector3(12f, 2f, 10f));
        var provider = new RandomBoundsPositionProvider(area);
        var inBounds = new RandomInBoundsPatrolStrategy(area);
        // Points picked near from must stay within the radius of 3, measured across the floor
        // only.
        var nearby = new RandomPatrolStrategy(3f);
        var from = new Vector3(1f, 0f, 1f);
        for (int i = 0; i < 20; i++)
        {
            foreach (Vector3 p in new[] { provider.GetSpawnPosition(), inBounds.GetNextPosition(from) })
            {
                Assert.InRange(p.x, -8f, 4f);
                Assert.InRange(p.z, -5f, 5f);
                Assert.Equal(0f, p.y);
            }
            Vector3 near = nearby.GetNextPosition(from);
            Assert.Equal(0f, near.y);
            Assert.True(new Vector3(near.x - from.x, 0f, near.z - from.z).magnitude <= 3f);
        }

        // A box spanning x 15 to 17 is expected to yield a spawn point at x 10, and a patrol step
        // that falls back to the given position.
        var offFloor = new Bounds(new Vector3(16f, 0f, 0f), new Vector3(2f, 2f, 2f));
        Assert.Equal(10f, new RandomBoundsPositionProvider(offFloor).GetSpawnPosition().x);
        Assert.Equal(from, new RandomInBoundsPatrolStrategy(offFloor).GetNextPosition(from));
    }
}
