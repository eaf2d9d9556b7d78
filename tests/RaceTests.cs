using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
    static Vector3 Forward(float yaw) { return Quaternion.Euler(0, yaw, 0) * Vector3.forward; }

    static AudioSource[] Sounds { get { return Host.ActiveCar.transform.GetComponentsInChildren<AudioSource>().Where(a => a.name == "audio").ToArray(); } }

    /// <summary>How far the car's deepest box corner is under the terrain's surface.</summary>
    static float Sunk()
    {
        Transform car = Host.ActiveCar.transform;
        BoxCollider box = car.GetComponent<BoxCollider>();
        Terrain ground = Terrain.activeTerrain;
        float most = 0f;
        for (int i = 0; i < 8; i++)
        {
            Vector3 corner = car.position + car.rotation * (box.center + Vector3.Scale(new Vector3(i % 2 - 0.5f, i / 2 % 2 - 0.5f, i / 4 - 0.5f), box.size));
            most = Mathf.Max(most, ground.SampleHeight(corner) + ground.transform.position.y - corner.y);
        }
        return most;
    }

    [Fact]
    public void NewGameStartsTheChosenRaceAndTheKeysDriveTheCar()
    {
        using (Game g = new Game())
        {
            g.Run("click 4", "click Bicon4", "click UFO3", "click New Game", "frames 3");
            GameObject car = Host.ActiveCar;
            Assert.Equal("Renault", car.name);
            Assert.Single(GameObject.FindGameObjectsWithTag("FocusedCar"));
            Assert.Equal(11.53f, car.transform.position.x, 0.2f);
            Assert.Equal(207.6f, car.transform.position.z, 0.2f);
            Assert.Equal(135f, car.transform.eulerAngles.y, 0);
            g.Run("frames 10");
            string hud = g.Screen;
            Assert.Contains("time: 0:", hud);
            Assert.Contains("Car condition:  All right", hud);
            Assert.Contains("Drive quality 400", hud);
            Assert.Contains("Lose: ", hud);

            Vector3 start = car.transform.position;
            g.Run("hold Up 150");
            Assert.True(Vector3.Dot(car.transform.position - start, Forward(135f)) > 5f);
            g.Run("hold Up Right 80");
            Assert.True(car.transform.eulerAngles.y > 137f);
            float yaw = car.transform.eulerAngles.y;
            g.Run("hold Left 80");
            Assert.True(car.transform.eulerAngles.y < yaw - 3f);
            float speed = car.rigidbody.velocity.magnitude;
            g.Run("hold Down 20");
            Assert.True(car.rigidbody.velocity.magnitude < speed - 2f);
            g.Run("hold Space 10");
            Assert.True(Game.Car.wheels[3].handbrake > 0.1f);
            Drivetrain gearbox = car.GetComponent<Drivetrain>();
            int gear = gearbox.gear;
            g.Run("press A");
            Assert.Equal(gear + 1, gearbox.gear);
            g.Run("press Z");
            Assert.True(gearbox.gear <= gear);
            g.Run("frames 60", "hold LeftShift 10");
            Assert.True(Game.Car.throttle > 0.1f);
        }
    }

    [Fact]
    public void DrivingOnCarvesTheCanyonPlacesObstaclesAndBackwardsIsWrongDirection()
    {
        using (Game g = new Game())
        {
            g.Start(3, "UFO4");
            CarController car = Game.Car;
            Vector3 rival = car.T_G[0].transform.position;
            g.Run("hold Up 300");
            Assert.True(car.lastCrossed > 12);
            // A wall beside carve point 8, where the flat floor was.
            Vector3 side = Quaternion.Euler(0, 60, 0) * Vector3.right * 9f;
            Vector3 point = new Vector3(car.all_positions[8, 0], 0, car.all_positions[8, 1]);
            Assert.Equal(6.8f, Terrain.activeTerrain.SampleHeight(point), 1);
            Assert.True(Terrain.activeTerrain.SampleHeight(point + side) > 15f);
            string[] trap = File.ReadAllLines("traps3.tr");
            Assert.Equal(new Vector3(float.Parse(trap[2]), float.Parse(trap[3]), float.Parse(trap[4])), GameObject.Find("Obstacle0").transform.position);
            Assert.True((car.T_G[0].transform.position - rival).magnitude > 100f);
            Assert.DoesNotContain("Wrong direction!", g.Screen);

            for (int i = 0; i < 80 && car.Director == 1; i++)
            {
                g.Run("hold Down 10");
            }
            Assert.Contains("Wrong direction!", g.Screen);
        }
    }

    [Fact]
    public void BeatingAceWinsThePrizeAndEntersTheResultsInTimeOrder()
    {
        using (Game g = new Game())
        {
            g.Run("focus chatField", "type Bob");
            g.Start(4, "UFO4");
            g.Run("hold Up 700");
            string screen = g.Screen;
            Assert.Contains("Congratulation! You are the WINNER! Here is your prize.", screen);
            Assert.Contains("Protective coating against UV radiation", screen);
            string[] table = File.ReadAllLines("results4.tr");
            Assert.Equal(30, table.Length);
            Assert.Equal("Bob", table[0]);
            Assert.True(float.Parse(table[1]) < 99f);
            Assert.Equal("Racer 1", table[3]);
            Assert.Equal("Racer 9", table[27]);
            Assert.Contains("Box (40, 208, 140, 20) Bob", screen);
        }
    }

    [Fact]
    public void AFinishSlowerThanTheWholeTableLeavesItAsItWas()
    {
        string fast = string.Concat(Enumerable.Range(1, 10).Select(i => "Fast" + i + "\n5\n300\n"));
        using (Game g = new Game(d => File.WriteAllText(Path.Combine(d, "results4.tr"), fast)))
        {
            g.Run("focus chatField", "type Bob");
            g.Start(4, "UFO2");
            g.Run("hold Up 700");
            Assert.Contains("Congratulation! You are the WINNER!    time: ", g.Screen);
            Assert.Equal(fast, File.ReadAllText("results4.tr"));
        }
    }

    [Fact]
    public void HeldStraightTheVolkswagenStaysLevelInTheCanyonAndFinishesAfterTheRival()
    {
        using (Game g = new Game())
        {
            g.Run("click Bicon3");
            g.Start(2, "UFO4");
            Transform car = Host.ActiveCar.transform;
            float heading = car.eulerAngles.y;
            Input.Press(KeyCode.UpArrow);
            for (int i = 0; i < 700; i++)
            {
                g.Run("frames 1");
                Assert.True(Mathf.Abs(car.eulerAngles.z - 180f) > 165f, "rolled to " + car.eulerAngles.z + " at frame " + i);
            }
            Input.Release(KeyCode.UpArrow);
            Assert.Contains("You've finished. But UFO won the race. Try to drive faster!   time: ", g.Screen);
            Assert.Contains("skills:  400", g.Screen);
            Assert.Equal("Racer 1", File.ReadAllLines("results2.tr")[0]);
            Assert.InRange(car.eulerAngles.y - heading, -5f, 5f);
        }
    }

    /// <summary>The Volkswagen's speed and mean wheel compression after driving 6 s on track 3 and
    /// coasting 2 s, the coasting run at frameTime a frame.</summary>
    static float[] Coasted(float frameTime)
    {
        using (Game g = new Game())
        {
            g.Run("click Bicon3");
            g.Start(3, "UFO4");
            g.Run("hold Up 300");
            PlayerLoop.frameTime = frameTime;
            try
            {
                g.Run("frames " + Mathf.RoundToInt(2f / frameTime));
            }
            finally
            {
                PlayerLoop.frameTime = 0.02f;
            }
            return new[] { Host.ActiveCar.rigidbody.velocity.magnitude, Game.Car.wheels.Average(w => w.compression) };
        }
    }

    [Fact]
    public void DragAndDownforceActAlikeAtAnyFrameRate()
    {
        float[] steps = Coasted(0.02f);
        foreach (float frameTime in new[] { 0.01f, 0.04f })
        {
            float[] coasted = Coasted(frameTime);
            Assert.Equal(steps[0], coasted[0], 0.3f);
            Assert.Equal(steps[1], coasted[1], 0.03f);
        }
    }

    /// <summary>The Volkswagen's speed after braking 20 frames at that condition, from about 3 m/s.</summary>
    static float BrakedSpeed(float condition)
    {
        using (Game g = new Game())
        {
            g.Run("click Bicon3");
            g.Start(3, "UFO4");
            g.Run("hold Up 60");
            Game.Menu.CarCondition = condition;
            g.Run("hold Down 20");
            return Host.ActiveCar.rigidbody.velocity.magnitude;
        }
    }

    [Fact]
    public void BelowSeventyTheWorseTheConditionTheWeakerTheBrakes()
    {
        Assert.True(BrakedSpeed(65f) < BrakedSpeed(40f) - 0.03f);
    }

    [Fact]
    public void TheDemoLimitEndsARaceAfterOneHundredSeconds()
    {
        using (Game g = new Game())
        {
            g.Start(3, "UFO4");
            g.Run("frames 4990");
            Assert.False(Game.Menu.mainMenu);
            g.Run("frames 20");
            Assert.True(Game.Menu.mainMenu);
            Assert.Contains("You cannot finish the level because it's demo version.", g.Screen);
        }
    }

    /// <summary>Drives off, is hit head-on at that speed, and brakes, so that the hit is judged
    /// once the car is almost still.</summary>
    static void HeadOn(Game g, float speed)
    {
        Vector3 hit = -Forward(60f) * speed;
        g.Run("hold Up 60", string.Format("collide {0} 0 {1}", hit.x, hit.z));
        for (int i = 0; i < 75 && Game.Menu.CarCondition == 100f; i++)
        {
            g.Run("hold Down 1");
        }
    }

    [Fact]
    public void HitsLowerTheConditionSwapPartsAndSoundUntilTheRaceIsLost()
    {
        using (Game g = new Game())
        {
            foreach (string button in new[] { "Bicon2", "Bicon4", "Bicon3", "Bicon" })
            {
                g.Run("click " + button);
                g.Start(3, "UFO4");
                GameObject car = Host.ActiveCar;
                string parts = g.Run("show " + car.transform.GetChild(0).name);
                HeadOn(g, 30f);
                Assert.InRange(Game.Menu.CarCondition, 10f, 50f);
                g.Run("frames 5");
                Assert.True(Sounds[3].volume + Sounds[4].volume > 0f);
                Assert.NotEqual(parts, g.Run("show " + car.transform.GetChild(0).name));
                Assert.Contains("Car condition: Almost dead", g.Screen);
                Assert.Contains("Button (2, 75, " + Mathf.Round(140f - Game.Menu.CarCondition * 1.4f) + ", 20)", g.Screen);

                g.Run("press LeftAlt", "frames 5", "click New Game", "frames 2");
                HeadOn(g, 40f);
                g.Run("frames 30");
                Assert.True(Game.Menu.CarCondition < 10f);
                Assert.True(Game.Menu.mainMenu);
                Assert.Contains("Sorry! Mission is failed!", g.Screen);
                Assert.True(car.rigidbody.velocity.magnitude < 0.3f);
            }
        }
    }

    /// <summary>Drives a little way into the canyon on track 3, stops, and sets the car down at rest
    /// beside the carve point two behind, offset to the right and rolled.</summary>
    static CarController SetDown(Game g, float right, float roll, float height)
    {
        g.Start(3, "UFO4");
        g.Run("hold Up 200", "hold Down 60", "frames 100");
        CarController car = Game.Car;
        Vector3 point = new Vector3(car.all_positions[car.lastCrossed - 2, 0], 0f, car.all_positions[car.lastCrossed - 2, 1]) + Forward(150f) * right;
        car.transform.position = new Vector3(point.x, Terrain.activeTerrain.SampleHeight(point) + Terrain.activeTerrain.transform.position.y + height, point.z);
        car.transform.rotation = Quaternion.Euler(0, 60, roll);
        car.rigidbody.velocity = car.rigidbody.angularVelocity = Vector3.zero;
        return car;
    }

    [Fact]
    public void AnOverturnedCarRestsOnItsRoofOnTheGroundUntilTheRaceIsLost()
    {
        using (Game g = new Game())
        {
            g.Run("click Bicon");
            CarController car = SetDown(g, 0f, 180f, 1.5f);
            for (int i = 0; i < 400 && !Game.Menu.mainMenu; i++)
            {
                g.Run("frames 1");
                Assert.True(Sunk() < 0.05f, "sunk " + Sunk() + " at frame " + i);
            }
            Assert.Contains("Sorry! Mission is failed!", g.Screen);
            Assert.Equal(100f, Game.Menu.CarCondition);
            Assert.InRange(car.transform.eulerAngles.z, 150f, 210f);
            Assert.True(car.transform.position.y > 18f);
        }
    }

    [Fact]
    public void ACarStalledTiltedAgainstTheWallIsPushedFreeWhenUpIsPressed()
    {
        using (Game g = new Game())
        {
            g.Run("click Bicon4");
            // Across the foot of the right wall, 20 degrees over, where it comes to rest.
            CarController car = SetDown(g, 2.4f, 20f, 1f);
            g.Run("frames 50");
            Assert.InRange(car.transform.eulerAngles.z, 13f, 80f);
            Assert.True(car.rigidbody.velocity.magnitude < 0.2f);
            Assert.True(Sunk() < 0.05f);
            Assert.Equal(0f, car.Check_Time);

            Vector3 stuck = car.transform.position;
            g.Run("hold Up 2");
            Assert.True(car.Check_Time > 0f);
            g.Run("hold Up 10");
            Assert.True(car.rigidbody.velocity.magnitude > 1f);
            Assert.True((car.transform.position - stuck).magnitude > 1f);
        }
    }

    [Fact]
    public void AltReturnsToTheMenuAndResumeRunsTheClockOn()
    {
        using (Game g = new Game())
        {
            g.Start(3, "UFO4");
            g.Run("hold Up 100", "press LeftAlt", "frames 5");
            Assert.True(Game.Menu.mainMenu);
            Assert.Equal(9, Game.Menu.GameStatus);
            float clock = Game.Menu.TimeMonitor;
            Vector3 place = Host.ActiveCar.transform.position;
            g.Run("frames 50", "click Resume", "frames 2");
            Assert.False(Game.Menu.mainMenu);
            Assert.InRange(Game.Menu.TimeMonitor, clock, clock + 0.1f);
            Assert.True((place - Host.ActiveCar.transform.position).magnitude < 1f);
            g.Run("frames 50");
            Assert.InRange(Game.Menu.TimeMonitor, clock + 0.9f, clock + 1.2f);
        }
    }

    [Fact]
    public void EscapeOpensTheQuitDialogWhoseButtonsResumeOrQuit()
    {
        using (Game g = new Game())
        {
            g.Run("press Escape");
            Assert.Contains("Do you really want to quit?", g.Screen);
            g.Run("click Resume game", "frames 1");
            Assert.DoesNotContain("Do you really want to quit?", g.Screen);
            g.Run("press Escape", "click 360 400");
            Assert.True(g.host.finished);
            Assert.False(File.Exists("savedData.bak"));
        }
    }

    [Fact]
    public void EnginePitchRisesWithRpmAndSkidWithSlip()
    {
        using (Game g = new Game())
        {
            g.Start(3, "UFO4");
            g.Run("frames 20");
            float idle = Sounds[0].pitch;
            Assert.Equal(0f, Sounds[1].volume);
            g.Run("hold Up 150");
            Assert.True(Sounds[0].pitch > idle + 0.3f);
            g.Run("hold Space 70");
            Assert.True(Sounds[1].volume > 0.5f);
        }
    }

    [Fact]
    public void TheCameraFollowsBehindAndWidensWithSpeed()
    {
        using (Game g = new Game())
        {
            g.Start(3, "UFO4");
            g.Run("hold Up 250");
            Transform cam = GameObject.Find("Main Camera").transform;
            Vector3 back = cam.position - Host.ActiveCar.transform.position;
            Assert.True(Vector3.Dot(back, Forward(60f)) < -3f);
            Assert.True(back.y > 1f);
            Assert.True(Vector3.Dot(cam.forward, Forward(60f)) > 0.8f);
            Assert.True(cam.GetComponent<Camera>().fieldOfView > 60f);
        }
    }
}
