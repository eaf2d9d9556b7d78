/*
 * Starts a race on each of the eight tracks in turn with UFO4 and checks the loaded carve points
 * and the rival's start. Every track must have more than 20 points, each with both coordinates
 * between 13 and 487. The row at current_point must still be zero. The rival must lie within 3
 * units of marshrut in x and z, and kadr must pass 40 in 50 frames without errors.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TrackTests
{
    [Fact]
    public void EveryTrackLoadsItsCarvePointsInsideTheTerrainAndTheRivalSetsOff()
    {
        using (Game g = new Game())
        {
            for (int track = 1; track <= 8; track++)
            {
                g.Start(track, "UFO4");
                CarController car = Game.Car;
                Assert.True(car.current_point > 20, "track " + track);
                for (int i = 0; i < car.current_point; i++)
                {
                    Assert.InRange(car.all_positions[i, 0], 13f, 487f);
                    Assert.InRange(car.all_positions[i, 1], 13f, 487f);
                }
                Assert.Equal(0f, car.all_positions[car.current_point, 0]);
                // marshrut[0] may exceed traec[0] by at most 7.
                Assert.True(car.marshrut[0] < car.traec[0] + 7f);
                Vector3 rival = car.T_G[0].transform.position;
                Assert.True(new Vector2(rival.x - car.marshrut[0], rival.z - car.marshrut[2]).magnitude < 3f, "track " + track + " rival at " + rival + " route " + car.marshrut[0] + "," + car.marshrut[2]);
                g.Run("frames 50");
                Assert.True(car.kadr > 40);
                Assert.Empty(PlayerLoop.errors);
                // LeftAlt and five frames run between tracks, as in the save tests.
                g.Run("press LeftAlt", "frames 5");
            }
        }
    }
}
