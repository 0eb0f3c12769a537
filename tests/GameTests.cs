using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the start does: its scene and its commands through the stand-in's frame
/// loop, reading the game's own state. The engine's state is static, so the tests run one at a
/// time, each from an empty PlayerPrefs; a test fails when a script threw.
/// </summary>
public class GameTests : IDisposable
{
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        Console.SetError(log);
        PlayerPrefs.DeleteAll();
        Screen.width = 540;
        Screen.height = 960;
        Advertisement.result = ShowResult.Finished;
        // Seed 2: the first pair lies flat, as ever; the second stands upright; the third lies flat.
        UnityEngine.Random.InitState(2);
        Game.Open();
    }

    public void Dispose()
    {
        Assert.DoesNotContain("Exception", log.ToString());
    }

    static PlayerController Pc => GameObject.Find("Player").GetComponent<PlayerController>();
    static MainController Mc => GameObject.Find("MainController").GetComponent<MainController>();

    static string Shown(string label) => GameObject.Find(label)?.GetComponent<Text>().text;

    static int Facing(GameObject tile) => Mathf.RoundToInt(tile.transform.rotation.eulerAngles.y);

    static Vector3 Cell(int column, int row) => new Vector3((float)Math.Round(-2.25 + 0.9 * column, 3), (float)Math.Round(-3 + 0.9 * row, 3), 0);

    static void Play(params string[] commands)
    {
        foreach (string command in commands)
            Assert.True(Game.Run(command), command);
    }

    static Vector3 Details(int column, int row) => Mc.occupiedSlotDetails[Mc.occupiedSlot.IndexOf(Cell(column, row))];

    static float FacingAt(int column, int row) => Details(column, row).y;

    /// <summary>Moves the falling pair so that its first tile is over a column, 0 the left.</summary>
    static void MoveTo(int column)
    {
        int steps = Mathf.RoundToInt((Cell(column, 0).x - Pc.transform.position.x) / 0.9f);
        if (steps != 0)
            Play((steps < 0 ? "left " : "right ") + Math.Abs(steps));
    }

    /// <summary>Drops the falling pair over a column; the next pair then falls to where it waits.</summary>
    static void DropAt(int column)
    {
        MoveTo(column);
        Play("drop", "wait 0.9");
    }

    /// <summary>Plays frame by frame until the condition holds, ten seconds at most.</summary>
    static void WaitUntil(Func<bool> condition)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 500, "waited ten seconds");
            Play("wait 0.02");
        }
    }

    /// <summary>Turns the falling pair unless its first tile already shows that facing.</summary>
    static void Face(float facing)
    {
        if (Facing(Pc.charOne) != facing)
            Play("tap", "wait 0.1");
    }

    /// <summary>
    /// With one ordinary kind, each pair that kind, front and back: drops the first pair, then the
    /// second, turned to match, on the first pair's second tile.
    /// </summary>
    static void DropAMatch()
    {
        Pc.charGo = new[] { Pc.charGo[0], Pc.charGo[4] };
        Play("tap", "wait 0.9");
        DropAt(0);
        Face(FacingAt(1, 0));
        MoveTo(1);
        Play("drop");
    }

    static void PlayToGameOver()
    {
        Play("tap", "wait 0.9");
        for (int i = 0; i < 40 && GameObject.Find("Game over") == null; i++)
            DropAt(0);
        Assert.NotNull(GameObject.Find("Game over"));
    }

    [Fact]
    public void TheFirstTapStartsTheFallAndTheNextPairWaitsOnceThePairIsLow()
    {
        Vector3 spawn = Pc.transform.position;
        Play("wait 1");
        Assert.Equal(spawn, Pc.transform.position);
        Assert.NotNull(Shown("Instructions"));

        Play("tap", "wait 0.44");
        Assert.Null(Shown("Instructions"));
        Assert.Equal(spawn.y - 2 * 0.225f, Pc.transform.position.y, 3);
        Assert.Equal(Pc.transform.position, Pc.charOne.transform.position);
        Assert.Same(Pc.spawnGo, Pc.charOneWaiting);

        Play("wait 0.4");
        Assert.Equal(3.3f, Pc.transform.position.y, 3);
        Assert.NotSame(Pc.spawnGo, Pc.charOneWaiting);
        Assert.Equal(Pc.spawnGo.transform.position, Pc.charOneWaiting.transform.position);
    }

    [Fact]
    public void ADragMovesThePairAColumnAUnitUpToTheEdgesAndTheTilesBesideIt()
    {
        Play("tap", "wait 0.9", "left 1");
        Assert.Equal(-1.35f, Pc.transform.position.x, 3);
        Play("left 5");
        Assert.Equal(-2.25f, Pc.transform.position.x, 3);
        Play("right 9");
        Assert.Equal(1.35f, Pc.transform.position.x, 3);
        Play("drop", "wait 0.9");

        Assert.True(Pc.isVertical);
        Play("right 9");
        Assert.Equal(2.25f, Pc.transform.position.x, 3);
        Play("left 9");
        // Level with the first pair's top at the left, then slid over onto it.
        WaitUntil(() => Pc.transform.position.y == -2.1f);
        GameObject tile = Pc.charOne;
        Play("right 9");
        Assert.Equal(Cell(4, 1), tile.transform.position);
        Assert.Contains(Cell(4, 1), Mc.occupiedSlot);

        // A flat pair low at the left stops with its second tile beside that column.
        Play("wait 0.9", "left 9");
        WaitUntil(() => Pc.transform.position.y < -2.4f);
        Play("right 9");
        Assert.Equal(-0.45f, Pc.transform.position.x, 3);
    }

    [Fact]
    public void ADownwardDragSetsThePairDownAtOnceOnTheFloorOrOnTiles()
    {
        Play("tap", "wait 0.9", "drop");
        Assert.Equal(new[] { Cell(2, 0), Cell(3, 0) }, Mc.occupiedSlot);

        // The next pair, dropped on the frame that its fall brings it onto the first pair.
        Play("wait 0.9");
        MoveTo(3);
        WaitUntil(() => Pc.transform.position.y == -1.875f);
        Play("wait 0.18", "drop");
        Assert.Equal(new[] { Cell(3, 1), Cell(3, 2) }, Mc.occupiedSlot.Skip(2));
    }

    [Fact]
    public void ATapTurnsThePairOverFourFramesAndALandingFinishesTheTurn()
    {
        Play("tap", "wait 0.9");
        GameObject tile = Pc.charOne;
        int facing = Facing(tile);
        Play("tap");
        Assert.Equal((facing + 45) % 360, Facing(tile));
        Play("wait 0.06");
        Assert.Equal((facing + 180) % 360, Facing(tile));

        // Turned again and dropped mid-turn: it lands with the turn finished, and so stored.
        Play("wait 0.1", "tap", "drop");
        Assert.Equal(facing, Facing(tile));
        Assert.Equal(facing, FacingAt(2, 0));
    }

    [Fact]
    public void EachTileLandsAtOneIndexOfBothListsAndTheOtherOfAFlatPairDropsAlone()
    {
        Play("tap", "wait 0.9");
        DropAt(0);
        DropAt(5);
        // A flat pair: its first tile over the first pair's second tile, its second over the floor.
        Assert.False(Pc.isVertical);
        MoveTo(1);
        GameObject one = Pc.charOne, two = Pc.charTwo, waiting = Pc.charOneWaiting;
        WaitUntil(() => Mc.occupiedSlot.Count > 4);

        Assert.Equal(Cell(1, 1), one.transform.position);
        Assert.Equal(Cell(2, 0), two.transform.position);
        foreach ((GameObject tile, Vector3 details) in new[] { (one, Details(1, 1)), (two, Details(2, 0)) })
        {
            Assert.Equal(float.Parse(tile.name), details.z);
            Assert.Equal(Facing(tile), details.y);
        }
        Play("wait 0.02");
        Assert.Same(waiting, Pc.charOne);
    }

    [Fact]
    public void TouchingTilesOfOneKindAndFacingBlinkThenGoForTenPointsEachAndWhatFallsClearsInTurn()
    {
        // The second pair stands upright: once it and the tile below go, its top tile, of the
        // other facing, falls beside the first tile, which has that one.
        DropAMatch();
        Assert.Equal(2, Mc.forDeletion.Count);
        Assert.Contains("*", Game.Render());

        Play("wait 0.5");
        Assert.Equal("20", Shown("Score"));
        Assert.Equal("20", Shown("Best"));
        Assert.Equal(2, Mc.forDeletion.Count);
        Play("wait 0.5");
        Assert.Equal("40", Shown("Score"));
        Assert.Empty(Mc.occupiedSlot);
    }

    [Fact]
    public void TwoTouchingSpecialTilesClearTheirRowAndOneOnTheOtherTheRowBelowToo()
    {
        // Special tiles alone; seed 2 gives three flat pairs, then an upright one.
        Pc.charGo = new[] { Pc.charGo[4] };
        Play("tap", "wait 0.9");
        DropAt(0);
        Face(FacingAt(1, 0));
        MoveTo(2);
        Play("drop", "wait 0.6");
        Assert.Equal("40", Shown("Score"));
        Assert.Empty(Mc.occupiedSlot);

        DropAt(0);
        DropAt(2);
        Assert.True(Pc.isVertical);
        Face(FacingAt(1, 0));
        MoveTo(1);
        Play("drop", "wait 0.6");
        // Its row (one tile) and the whole floor row (four), but not the top tile of the pair.
        Assert.Equal("90", Shown("Score"));
        Assert.Equal(new[] { Cell(1, 0) }, Mc.occupiedSlot);
    }

    [Fact]
    public void AnOrdinaryMatchInARowThatASpecialPairClearsGoesOnce()
    {
        // One ordinary kind; the second and third spawns made special through their counter.
        // Seed 2: the first pair lies flat, back then front; the second stands upright; the
        // third lies flat, its ordinary tile facing the other way from its special one.
        Pc.charGo = new[] { Pc.charGo[0], Pc.charGo[4] };
        Play("tap");
        Pc.specialCounter = 20;
        Play("wait 0.9");
        DropAt(3);
        Pc.specialCounter = 30;
        DropAt(0);
        Face(FacingAt(0, 0));
        MoveTo(1);
        Play("drop", "wait 0.6");
        // The floor row of five, two of them also an ordinary match, then the top tile falls.
        Assert.Equal("50", Shown("Score"));
        Assert.Equal(new[] { Cell(0, 0) }, Mc.occupiedSlot);
    }

    [Fact]
    public void AFullColumnEndsTheGameAndKeepsTheBestScoreForTheNextGame()
    {
        PlayToGameOver();
        string score = Shown("Score");
        Assert.NotEqual("0", score);
        Assert.Equal(score, Shown("Game over, score"));
        Assert.Equal(score, PlayerPrefs.GetInt("LastScore", 0).ToString());
        Assert.Equal(score, PlayerPrefs.GetInt("BestScore", 0).ToString());

        Play("back");
        Assert.Equal(score, Shown("Best"));
    }

    [Fact]
    public void BackStartsAfreshWithAnEmptyBoardAndNoScore()
    {
        DropAMatch();
        Play("wait 0.6");
        Assert.Equal("20", Shown("Score"));
        Play("back");
        Assert.Empty(Mc.occupiedSlot);
        Assert.Equal("0", Shown("Score"));
        Assert.NotNull(Shown("Instructions"));
    }

    [Fact]
    public void AFinishedRescueAdGoesOnFromTheLastScoreWithTheRescueHidden()
    {
        PlayToGameOver();
        string score = Shown("Score");
        Play("rescue");
        Assert.Null(GameObject.Find("Game over"));
        Assert.Empty(Mc.occupiedSlot);
        Assert.Equal(score, Shown("Score"));
        Assert.False(Pc.rescueButtonGo.activeSelf);
        Assert.False(Pc.rescueTextGo.activeSelf);
    }

    [Fact]
    public void ASkippedOrFailedAdGivesNothing()
    {
        PlayToGameOver();
        PlayerController lost = Pc;
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Advertisement.result = result;
            Play("rescue");
            Assert.Same(lost, Pc);
            Assert.NotNull(GameObject.Find("Game over"));
        }
    }

    [Fact]
    public void TheDefaultAdIsShownWhenReady()
    {
        Play("wait 0.02"); // SimpleAds.Start initialises the ads
        int shown = Advertisement.timesShown;
        Play("ad");
        Assert.Equal(shown + 1, Advertisement.timesShown);
    }

    [Fact]
    public void EachOrientationShowsItsOwnScoreLabelWithTheCurrentScore()
    {
        PlayToGameOver();
        string score = Shown("Score");
        Play("turn");
        Assert.Null(Shown("Score"));
        Assert.Equal(score, Shown("Score (landscape)"));
        Play("rescue");
        Assert.Equal(score, Shown("Score (landscape)"));
        Play("turn");
        Assert.Equal(score, Shown("Score"));
        Assert.Null(Shown("Score (landscape)"));
    }

    [Fact]
    public void TilesOfOtherKindsOrFacingsStayAndAPairOfOneKindNeverLandsAsAMatch()
    {
        // Seed 2: column 2 gets an upright pair of two kinds with one facing, then one of one kind.
        Play("tap", "wait 0.9");
        foreach (int column in new[] { 0, 2, 3, 5, 2 })
            DropAt(column);
        Play("wait 1");
        Vector3 bottom = Details(2, 0), top = Details(2, 1);
        Assert.NotEqual(bottom.x, top.x);
        Assert.Equal(bottom.y, top.y);
        bottom = Details(2, 2);
        top = Details(2, 3);
        Assert.Equal(bottom.x, top.x);
        Assert.NotEqual(bottom.y, top.y);
        Assert.Equal("0", Shown("Score"));
    }

    [Fact]
    public void TheSpecialTileComesAfterTenSpawnsThenFifteenMore()
    {
        Pc.charGo = new[] { Pc.charGo[0], Pc.charGo[4] };
        Play("tap", "wait 0.9");
        List<int> specials = new List<int>();
        for (int spawn = 2; spawn <= 25; spawn++)
        {
            WaitUntil(() => Pc.charOneWaiting != Pc.spawnGo);
            if (Pc.charOneWaiting.name == "S(Clone)")
                specials.Add(spawn);
            // The lowest column, the pair turned to match the tile it lands on, so the board keeps clearing.
            int column = Enumerable.Range(0, 5).OrderBy(c => Mc.occupiedSlot.Count(slot => slot.x == Cell(c, 0).x)).First();
            int height = Mc.occupiedSlot.Count(slot => slot.x == Cell(column, 0).x);
            if (height > 0)
                Face(FacingAt(column, height - 1));
            DropAt(column);
        }
        Assert.Equal(new[] { 10, 25 }, specials);
    }
}
