/*
 * Checks the rules beneath the jobs by driving the level's own components directly. Begin swaps
 * the director's cue source for cues built here, starts the show and collects every resolved cue,
 * and Enter reports a stage entry for a kid wearing the given parts. The tests cover lane
 * counting, cue choice, scoring and combo, costume completion, cue failure and level end, grab and
 * release choices, stuck patrols, the push cooldown and the debug hotkey's worn parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, through the level's own components.</summary>
public class RuleTests
{
    /// <summary>
    /// Builds one cue definition; the intermission and level-end flags default to false.
    /// </summary>
    private static CueDef Cue(string costume, float start, float duration, bool intermission = false, bool levelEnd = false)
    {
        return new CueDef { costumeId = costume, startTime = start, duration = duration, isIntermission = intermission, isLevelEnd = levelEnd };
    }

    private static ScriptedCueSource Source(params CueDef[] cues)
    {
        // Loads a cue source by name and sets its cues field to these cues through the setup
        // callback.
        return ScriptableObject.Load<ScriptedCueSource>("test cues", s => s.Set("cues", cues.ToList()));
    }

    /// <summary>
    /// Every slot gets a key, and a slot left out holds the empty string.
    /// </summary>
    private static Dictionary<BodyPart, string> Worn(string mask, string torso = "", string legs = "")
    {
        return new Dictionary<BodyPart, string> { [BodyPart.Mask] = mask, [BodyPart.Torso] = torso, [BodyPart.Legs] = legs };
    }

    /// <summary>Loads the level, gives its director these cues and begins at show time 0.</summary>
    private static List<CueResolvedEvent> Begin(params CueDef[] cues)
    {
        Level.Load();
        TaskDirector director = Play.Find<TaskDirector>();
        director.CueSource = Source(cues);
        director.Begin();
        var results = new List<CueResolvedEvent>();
        // Subscribed after Begin, so the list gains one event for each resolution reported from
        // here on.
        Play.Find<TaskResolver>().OnCueResolved += results.Add;
        return results;
    }

    private static void Enter(Dictionary<BodyPart, string> worn) => Play.Find<StageEntryDetector>().ReportStageEntry("kid", worn);

    [Fact]
    public void MaxLanesCountsPeakOverlapWithTouchingCuesNotOverlapping()
    {
        // a spans 0–4, b 2–6 and c 4–8: a and b overlap, b and c overlap, and a and c only touch
        // at 4, so the peak is 2. Cues at 0–2 and 2–4 only touch, giving 1, and a zero-length cue
        // needs no lane.
        Assert.Equal(2, Source(Cue("a", 0f, 4f), Cue("b", 2f, 4f), Cue("c", 4f, 4f)).GetMaxLanes());
        Assert.Equal(1, Source(Cue("a", 2f, 2f), Cue("b", 0f, 2f)).GetMaxLanes());
        Assert.Equal(0, Source(Cue("a", 0f, 0f)).GetMaxLanes());
    }

    [Fact]
    public void ResolverPicksTheBestOpenCueAndSkipsIntermissionAndLevelEnd()
    {
        List<CueResolvedEvent> results = Begin(
            Cue("dragon", 0f, 10f, intermission: true),
            Cue("dragon", 0f, 10f, levelEnd: true),
            Cue("princess", 0f, 10f),
            Cue("dragon", 0f, 10f));

        // A dragon mask alone matches 1 of 3 dragon parts and fails the open dragon cue; mask and
        // torso then find no dragon cue left, as the intermission and level-end cues are skipped;
        // princess mask and torso match in full.
        Enter(Worn("dragon"));
        Enter(Worn("dragon", "dragon"));
        Enter(Worn("princess", "princess"));

        Assert.Equal(new[] { ResolveResult.FailTooLowOverlap, ResolveResult.NoMatchingCue, ResolveResult.Success }, results.Select(r => r.result));
        Assert.Equal(CueState.Failed, results[0].cue.state);
        Assert.Equal(1f / 3f, results[0].overlapRatio, 3);
        Assert.Null(results[1].cue);
        Assert.Equal("princess", results[2].cue.def.costumeId);
        Assert.Equal(1f, results[2].overlapRatio);
        Assert.All(Play.Find<TaskDirector>().ActiveCues.Where(c => c.IsIntermission || c.IsLevelEnd), c => Assert.Equal(CueState.Unseen, c.state));
    }

    [Fact]
    public void ScoreAddsLerpedBasePlusComboAndAMissResetsTheCombo()
    {
        Begin(Cue("princess", 0f, 10f), Cue("dragon", 0f, 10f), Cue("dragon", 0f, 10f));
        ScoreManager score = Play.Find<ScoreManager>();

        // Expected totals: a full princess match earns 110 at combo 1; a 2 of 3 dragon match adds
        // 83 plus 20 at combo 2; a second princess entry, with its cue already used, adds nothing
        // and drops the combo to 0; a full dragon match adds 110 again, 323 in all.
        Enter(Worn("princess", "princess"));
        Assert.Equal((110, 1), (score.TotalScore, score.Combo));
        Enter(Worn("dragon", "dragon"));
        Assert.Equal((110 + 83 + 20, 2), (score.TotalScore, score.Combo));
        Enter(Worn("princess", "princess"));
        Assert.Equal((213, 0), (score.TotalScore, score.Combo));
        Enter(Worn("dragon", "dragon", "dragon"));
        Assert.Equal((323, 1), (score.TotalScore, score.Combo));
        Assert.Equal("323", Play.Named("Score").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void CompletionCountsOnlyRequiredPartsOfThisCostume()
    {
        Level level = Level.Load();
        level.Costumes.TryGet("dragon", out CostumeDefinition dragon);
        level.Costumes.TryGet("princess", out CostumeDefinition princess);

        // Dragon needs three parts and only its mask matches, giving 1/3; princess reaches 0.5
        // with a dragon mask and princess torso and legs; a costume loaded with nothing set counts
        // as complete.
        Assert.Equal(1f / 3f, dragon.GetCompletionRatio(Worn("dragon", "princess")), 3);
        Assert.Equal(0.5f, princess.GetCompletionRatio(Worn("dragon", "princess", "princess")));
        Assert.Equal(1f, ScriptableObject.Load<CostumeDefinition>("none").GetCompletionRatio(Worn("")));
    }

    [Fact]
    public void DirectorFailsACueOnceItCanNoLongerReachTheThresholdAndEndsTheLevelOnce()
    {
        Level.Load();
        // Disabled so the level-end cue cannot reload the scene during the test.
        Play.Find<LevelManager>().enabled = false;
        TaskDirector director = Play.Find<TaskDirector>();
        director.CueSource = Source(Cue("dragon", 0f, 1f), Cue("", 1f, 0.2f, levelEnd: true));
        int ends = 0;
        director.OnLevelEndCue += () => ends++;
        director.Begin();

        // The dragon cue runs from 0 to 1 s, yet between 0.58 s and 0.62 s it turns Failed, well
        // before its end.
        Engine.Run(0.58f);
        CueInstance dragon = director.ActiveCues[0];
        Assert.Equal(CueState.Visible, dragon.state);
        Engine.Run(0.04f);
        Assert.Equal(CueState.Failed, dragon.state);

        // By 1.2 s the level-end cue starting at 1 s has not fired; by 1.5 s it has fired exactly
        // once.
        Engine.Run(0.58f);
        Assert.Equal(0, ends);
        Engine.Run(0.3f);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void GrabTakesTheLoosePartFirstAndATakenSlotRefusesSoThePartDrops()
    {
        Play.Start();
        Play.KidsAway();
        // Facing −x with the loose mask moved to (−1, 0.15, −4), the grab can reach both it and
        // the rack's mask; the loose one is taken and the rack's stays fitted.
        Play.Player.rotation = Quaternion.LookRotation(new Vector3(-1f, 0f, 0f));
        CostumePart loose = Play.LooseMask;
        loose.transform.position = new Vector3(-1f, 0.15f, -4f);
        Mannequin rack = Play.Named("DragonRack").GetComponent<Mannequin>();
        CostumePart rackMask = rack.maskAnchor.GetComponentInChildren<CostumePart>();

        Engine.SetKey(KeyCode.E, true);
        Engine.Step();
        Assert.True(loose.IsHeld);
        Assert.True(rackMask.IsEquipped);

        // On release the rack's mask slot is still taken, so the held mask is not fitted: it is
        // left without a parent and, a second later, rests at about y 0.15.
        Engine.SetKey(KeyCode.E, false);
        Engine.Step();
        Assert.False(loose.IsHeld || loose.IsEquipped);
        Assert.Null(loose.transform.parent);
        Assert.Same(rack.maskAnchor, rackMask.transform.parent);

        Engine.Run(1f);
        Assert.InRange(loose.transform.position.y, 0.14f, 0.16f);
    }

    [Fact]
    public void GrabWithNoLoosePartTakesTheMannequinsTopmostPart()
    {
        Play.Start();
        Play.KidsAway();
        Play.Player.rotation = Quaternion.LookRotation(new Vector3(-1f, 0f, 0f));
        Mannequin rack = Play.Named("DragonRack").GetComponent<Mannequin>();
        CostumePart rackMask = rack.maskAnchor.GetComponentInChildren<CostumePart>();

        // With no loose part taken, the rack's mask, its topmost part, is taken while the torso
        // stays on.
        Engine.SetKey(KeyCode.E, true);
        Engine.Step();
        Engine.SetKey(KeyCode.E, false);
        Assert.True(rackMask.IsHeld);
        Assert.NotNull(rack.torsoAnchor.GetComponentInChildren<CostumePart>());
    }

    [Fact]
    public void APatrollingKidStuckForTenSecondsPicksOneNewDestination()
    {
        Level.Load();
        Engine.Step();
        KidController kid = Play.All<KidController>()[0];
        kid.ChangeState(new KidPatrolState(kid));
        // The kid is stopped inside its patrol so it cannot reach its destination; after 505
        // steps, remainingDistance must hold still over ten more, which shows one new destination
        // was picked and not a fresh one each step.
        kid.Agent.isStopped = true;
        for (int i = 0; i < 505; i++)
        {
            Engine.Step();
        }

        float remaining = kid.Agent.remainingDistance;
        for (int i = 0; i < 10; i++)
        {
            Engine.Step();
        }
        Assert.Equal(remaining, kid.Agent.remainingDistance);
    }

    [Fact]
    public void PushHasACooldownAndAnimatesOnlyWhenAKidWasPushed()
    {
        Play.Start();
        KidController kid = Play.KidInFrontOfPlayer(1.2f);

        // Two presses in a row give one Push, as the second falls in the cooldown; 0.3 s later,
        // with the kid warped out of reach, a press pushes no one and adds no trigger; after
        // another 0.3 s with the kid back in front, Push fires again.
        Play.Press(KeyCode.F);
        Play.Press(KeyCode.F);
        Assert.Equal(new[] { "Push" }, Play.Hand.Triggers);

        Engine.Run(0.3f);
        kid.Agent.Warp(new Vector3(5f, 0f, 5f));
        Play.Press(KeyCode.F);
        Assert.Equal(new[] { "Push" }, Play.Hand.Triggers);

        Engine.Run(0.3f);
        Play.KidInFrontOfPlayer(1.2f);
        Play.Press(KeyCode.F);
        Assert.Equal(new[] { "Push", "Push" }, Play.Hand.Triggers);
    }

    [Fact]
    public void HotkeyLeavesEmptyIdsOutOfTheWornParts()
    {
        Level.Load();
        StageEntryDebugHotkey hotkey = Play.Find<StageEntryDebugHotkey>();
        // Whitespace and null ids must both be left out, so the entry lists only the mask, under
        // the kid id kid_debug.
        hotkey.torsoCostumeId = " ";
        hotkey.legsCostumeId = null;
        var seen = new List<string>();
        Play.Find<StageEntryDetector>().OnStageEntry += e => seen.Add(e.kidId + ": " + string.Join(", ", e.wornParts.Select(p => $"{p.Key}={p.Value}")));

        Engine.Step();
        Play.Press(KeyCode.Space);

        Assert.Equal(new[] { "kid_debug: Mask=dragon" }, seen);
    }
}
