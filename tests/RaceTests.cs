/*
 * Checks the race flow in the example scene: the countdown after the fly-over, the HUD and ranking
 * of IRDSStatistics, lap counting and the race end in IRDSCarControllerAI, and adding or removing
 * drivers. RaceExample's grid and speeds set the expected orders: Alice starts furthest ahead, at
 * waypoint 14, but drives slowest at 30; Chen starts at waypoint 2 and drives fastest at 38.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

//! IRDSStatistics and the race progress of IRDSCarControllerAI, in the example's race.
public class RaceTests {
    static IRDSStatistics Stats { get { return Scene.Find<IRDSStatistics>(); } }

    static string[] Ranking() {
        return RaceExample.RankingTexts();
    }

    [Fact]
    public void TheCountdownAfterTheFlyOverStartsTheRace() {
        Scene.Race(1);
        GUIText hint = Scene.Find<IRDSCarCamera>().HintText;
        // 200 frames are 4 s; with no key pressed neither the hint nor the race has started.
        Scene.Frames(200);
        Assert.False(hint.enabled);
        Assert.False(IRDSStatistics.GetCanRace());

        Scene.PressKey();
        float keyTime = Time.time;
        List<string> shown = new List<string>();
        // Records each hint text once, in the order it first shows, until the race can start.
        Scene.Until(() => {
            if (hint.enabled && !shown.Contains(hint.text))
                shown.Add(hint.text);
            return IRDSStatistics.GetCanRace();
        });

        Assert.Equal(new[] { "3", "2", "1", "Race!" }, shown);
        // The race starts 3.5 to 3.6 s after the key, and each driver's lap start is set to that
        // moment.
        Assert.InRange(Time.time - keyTime, 3.5f, 3.6f);
        Assert.All(Scene.Cars, c => Assert.Equal(Time.time, c.GetComponent<IRDSCarControllerAI>().GetStartTime()));
        Scene.Frames(100);
        Assert.False(hint.enabled);
    }

    [Fact]
    public void TheHudShowsTheFollowedCarAndTheRankingInProgressOrder() {
        // goPits gives Bruno's ranking line its "P" prefix.
        Scene.Race(2, cars => cars[1].GetComponent<IRDSCarControllInput>().goPits = true);
        Scene.StartRace();
        Scene.Frames(15);

        Assert.Equal(new[] { "1.  Alice", "P2.  Bruno", "3.  Chen" }, Ranking());
        Assert.Equal("1/3", Stats.positionCounter.text); // the camera follows Alice's car, which has aB
        Assert.Equal("1/2", Stats.lapCounter.text);
        Assert.StartsWith("Lap time: 00:00:", Stats.lapTimeText.text);

        // The frames run until Chen is first and Alice third; the camera still follows Alice, so
        // the counter then reads 3/3.
        Scene.Until(() => Scene.Driver(2).racePosition == 1 && Scene.Driver(0).racePosition == 3);
        Scene.Frames(15);
        Assert.Equal(new[] { "1.  Chen", "P2.  Bruno", "3.  Alice" }, Ranking());
        Assert.Equal("3/3", Stats.positionCounter.text);
    }

    [Fact]
    public void ALapIsCountedOnCrossingTheLineAndTheRaceEndsAfterTheTotalLaps() {
        Scene.Race(2);
        Scene.StartRace();
        float raceStart = Time.time;
        IRDSCarControllerAI chen = Scene.Driver(2);
        // A lap counts when Chen's nearest racing line waypoint falls back by more than half the
        // line, which happens at the start line near z = 0.
        Scene.Until(() => chen.GetLap() == 2);

        Assert.Equal(Time.time, chen.GetStartTime());
        Assert.InRange(chen.transform.position.z, -5, 5); // at the line
        Assert.False(chen.GetEndRace());
        Assert.Equal(1, Scene.Driver(0).GetLap());

        // With 2 laps the second crossing ends the race instead of starting lap 3; from then on
        // GetEllapsedTime returns the fixed total, still equal 50 frames later.
        Scene.Until(chen.GetEndRace);
        Assert.Equal(2, chen.GetLap());
        Assert.Equal(Time.time - raceStart, chen.GetTotalTime(), 3);
        Assert.Equal(chen.GetTotalTime(), chen.GetEllapsedTime());
        Scene.Frames(50);
        Assert.Equal(chen.GetTotalTime(), chen.GetEllapsedTime());
    }

    [Fact]
    public void FinishedCarsStayAheadOfThoseRacingAndEndByTotalTime() {
        Scene.Race(1);
        Scene.StartRace();
        Scene.Until(Scene.Driver(2).GetEndRace);
        // One frame at a time, so Chen must stay first on every frame while the others finish.
        while (!Scene.Cars.All(c => c.GetComponent<IRDSCarControllerAI>().GetEndRace())) {
            Scene.Frames(1);
            Assert.StartsWith("1.  Chen", Ranking()[0]);
        }
        Scene.Frames(15);

        string[] standings = Ranking();
        // Split drops the time after " - "; the order and the totals follow the speeds 38, 34 and
        // 30.
        Assert.Equal(new[] { "1.  Chen", "2.  Bruno", "3.  Alice" }, standings.Select(s => s.Split(" - ")[0]));
        float[] totals = Scene.Cars.Select(c => c.GetComponent<IRDSCarControllerAI>().GetTotalTime()).ToArray();
        Assert.True(totals[2] < totals[1] && totals[1] < totals[0]);
        Assert.EndsWith(Stats.GetCurrentCarTotalTimeString(), standings[2]); // the followed car, Alice's
    }

    [Fact]
    public void AddingAndRemovingAnOpponentChangesTheRanking() {
        Scene.Race(1);
        GameObject newcomer = RaceExample.BuildCar("CarWhite", "Dana");
        GameObject carWithoutDrivetrain = RaceExample.BuildCar("CarGrey", "Eve");
        // Eve's car has no drivetrain, so only Dana joins: four drivers, with labels up to
        // "Driver#3".
        Object.DestroyImmediate(carWithoutDrivetrain.GetComponent<IRDSDrivetrain>());

        Stats.AddOpponent(carWithoutDrivetrain.GetComponent<IRDSCarControllerAI>());
        Stats.AddOpponent(newcomer.GetComponent<IRDSCarControllerAI>());
        Assert.Equal(4, Stats.GetAllDrivers().Length);
        Assert.NotNull(GameObject.Find("Driver#3"));
        Assert.Null(GameObject.Find("Driver#4"));

        // Removing Dana returns true and deletes her label object.
        Assert.True(Stats.RemoveOpponent(newcomer.GetComponent<IRDSCarControllerAI>()));
        Assert.Equal(3, Stats.GetAllDrivers().Length);
        Assert.Null(GameObject.Find("Driver#3"));
    }

    [Fact]
    public void ACarWithoutDrivetrainIsLeftOutOfTheRaceAndTheCamera() {
        // With Bruno left out, Chen's line moves up to "Driver#1" as second, and changeTarget from
        // Alice goes straight to Chen.
        Scene.Race(1, cars => Object.DestroyImmediate(cars[1].GetComponent<IRDSDrivetrain>()));
        Scene.StartRace();
        Scene.Frames(15);

        Assert.Equal(new[] { Scene.Driver(0), Scene.Driver(2) }, Stats.GetAllDrivers());
        Assert.Equal("2.  Chen", GameObject.Find("Driver#1").guiText.text);
        Assert.Null(GameObject.Find("Driver#2"));
        IRDSCarCamera carCamera = Scene.Find<IRDSCarCamera>();
        carCamera.changeTarget();
        Assert.Same(Scene.Cars[2].transform, carCamera.Target.root);
    }
}
