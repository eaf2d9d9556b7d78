/*
 * Each test drives a whole game session through scripted input, quits during a race and checks
 * that savedData.bak appears. Assigning a new Host stands for the next start of the game. The
 * first test checks that this start consumes the file and restores the menu choices, car, rival,
 * camera, clock and carved canyon. It then drives until the main menu returns, and a third start
 * with no file opens at the menu.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void ARaceSavedOnQuittingResumesOnTheNextStartAndRunsToItsEnd()
    {
        using (Game g = new Game())
        {
            // The values read after this drive are what the resumed race is compared against;
            // crossed above 8 keeps the carve index crossed - 3 used below valid and meaningful.
            g.Run("click 2", "click Bicon4", "click UFO1", "click New Game", "frames 2", "hold Up 330", "press LeftAlt", "frames 5");
            CarController saved = Game.Car;
            Vector3 place = saved.transform.position;
            float yaw = saved.transform.eulerAngles.y;
            Vector3 rival = saved.T_G[2].transform.position;
            int crossed = saved.lastCrossed;
            float clock = Game.Menu.TimeMonitor;
            Assert.True(crossed > 8);
            // Escape and then this click end the session, as the finished flag and the new save
            // file show.
            g.Run("press Escape", "click 360 400");
            Assert.True(g.host.finished);
            Assert.True(File.Exists("savedData.bak"));

            // Loading the save deletes it, so a later start does not resume the same race again.
            g.host = new Host();
            Assert.False(File.Exists("savedData.bak"));
            Assert.False(Game.Menu.mainMenu);
            Assert.Equal(1, Game.Menu.colorElement);
            Assert.Equal(1, Game.Menu.choosenCar);
            Assert.Equal(3, Game.Menu.choosenUFO);
            CarController car = Game.Car;
            Assert.Equal("Renault", car.name);
            Assert.True((car.transform.position - place).magnitude < 0.1f);
            Assert.InRange(car.transform.eulerAngles.y, yaw - 0.5f, yaw + 0.5f);
            // The rival is expected back 3 units higher on y than where it was saved, within 0.1.
            Assert.True((car.T_G[2].transform.position - rival - new Vector3(0f, 3f, 0f)).magnitude < 0.1f);
            // One frame lets the camera take its place; CamRotation[0] is then its x position and
            // CamRotation[3] its yaw.
            g.Run("frames 1");
            Transform cam = GameObject.Find("Main Camera").transform;
            Assert.Equal(Game.Menu.CamRotation[0], cam.position.x, 2);
            Assert.InRange(cam.eulerAngles.y, Game.Menu.CamRotation[3] - 1f, Game.Menu.CamRotation[3] + 1f);
            // The clock resumes at the saved value and may gain at most 0.1 in the one frame.
            Assert.InRange(Game.Menu.TimeMonitor, clock, clock + 0.1f);
            // The canyon is carved again up to the saved point.
            Vector3 side = Quaternion.Euler(0, 26, 0) * Vector3.right * 9f;
            // The probe is the carve point three before the last one crossed, moved 9 units along
            // the x axis turned 26 degrees about y.
            Vector3 point = new Vector3(car.all_positions[crossed - 3, 0], 0f, car.all_positions[crossed - 3, 1]);
            Assert.True(Terrain.activeTerrain.SampleHeight(point + side) > 15f);
            Assert.Equal(crossed, car.lastCrossed);

            // At most 60 bursts of 100 frames with Up held, stopping as soon as the race returns
            // to the main menu.
            for (int i = 0; i < 60 && !Game.Menu.mainMenu; i++)
            {
                g.Run("hold Up 100");
            }
            Assert.True(Game.Menu.mainMenu);
            Assert.Contains(Game.Menu.GameStatus, new[] { 1, 3, 12 });
            Assert.Empty(PlayerLoop.errors);

            g.host = new Host();
            Assert.True(Game.Menu.mainMenu);
            Assert.Contains("New Game", g.Screen);
        }
    }

    [Fact]
    public void QuittingSoonAfterTheStartStillSavesTheRace()
    {
        using (Game g = new Game())
        {
            // Only three frames pass before LeftAlt, so the save must work even this early in a
            // race.
            g.Run("click New Game", "frames 3", "press LeftAlt", "frames 5", "press Escape", "click 360 400");
            Assert.True(g.host.finished);
            Assert.Empty(PlayerLoop.errors);
            Assert.True(File.Exists("savedData.bak"));
        }
    }
}
