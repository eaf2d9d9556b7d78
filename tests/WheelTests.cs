/*
 * Builds a 1500 kg body with four Wheel children on flat terrain, then lets it settle for 100
 * frames. Each test sets wheel, body, drivetrain or anti-roll inputs, steps PlayerLoop frame by
 * frame and checks the result. xUnit builds a fresh instance for each test, and PlayerLoop.Reset
 * runs first, so no state carries over. Wheels 0 and 1 steer up to 28 degrees; 2 and 3 do not.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Wheel rules, on a body of 1500 kg with four wheels on flat stand-in terrain.</summary>
public class WheelTests
{
    Rigidbody body;
    /// <summary>
    /// Indexed 0 front left, 1 front right, 2 rear left, 3 rear right, from the local positions set
    /// below.
    /// </summary>
    Wheel[] wheels = new Wheel[4];

    public WheelTests()
    {
        PlayerLoop.Reset();
        TerrainData data = new TerrainData();
        data.heightmapResolution = 65;
        // No heights are set, so the 200 by 200 ground stays flat, and the car at (100, 50) sits
        // well inside it.
        data.size = new Vector3(200f, 10f, 200f);
        new GameObject("Terrain").AddComponent<Terrain>().terrainData = data;
        GameObject car = new GameObject("Car");
        car.transform.position = new Vector3(100f, 0.7f, 50f);
        body = car.AddComponent<Rigidbody>();
        body.mass = 1500f;
        body.inertiaTensor = new Vector3(2800f, 3000f, 750f);
        body.centerOfMass = new Vector3(0f, -0.3f, 0f);
        for (int i = 0; i < 4; i++)
        {
            GameObject w = new GameObject("Wheel" + i);
            w.transform.parent = car.transform;
            // For example, i = 0 gives (-0.8, -0.2, 1.3) and i = 3 gives (0.8, -0.2, -1.3); even
            // indices are on the left, the first two at the front.
            w.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, -0.2f, i < 2 ? 1.3f : -1.3f);
            wheels[i] = w.AddComponent<Wheel>();
            wheels[i].maxSteeringAngle = i < 2 ? 28f : 0f;
        }
        // Every test starts from a body already resting on its suspension.
        Frames(100);
    }

    void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            PlayerLoop.Frame();
        }
    }

    /// <summary>Rolls straight on at speed along +z.</summary>
    void Roll(float speed)
    {
        body.velocity = new Vector3(0f, 0f, speed);
        foreach (Wheel w in wheels)
        {
            // The rim speed then matches the body speed, e.g. 10 / radius, so rolling starts with
            // no slip.
            w.angularVelocity = speed / w.radius;
        }
    }

    [Fact]
    public void AtRestTheCarSettlesOnItsSuspensionWithoutDrifting()
    {
        Frames(200);
        // Each wheel's compression must lie between 0.1 and 0.9, with the body still and within
        // 0.01 of its start in x and z.
        Assert.All(wheels, w => Assert.InRange(w.compression, 0.1f, 0.9f));
        Assert.True(body.velocity.magnitude < 0.01f);
        Assert.True(new Vector2(body.transform.position.x - 100f, body.transform.position.z - 50f).magnitude < 0.01f);
    }

    [Fact]
    public void DriveTorqueOnThePoweredWheelsMovesTheCarForwardAndRaisesTheRpm()
    {
        // The menu is only looked up by the drivetrain; it stays in the main menu.
        new GameObject("ControlCenter").AddComponent<mManager>().enabled = false;
        Drivetrain drivetrain = body.gameObject.AddComponent<Drivetrain>();
        drivetrain.gearRatios = new[] { -2.9f, 0f, 2.66f, 1.78f };
        drivetrain.poweredWheels = new[] { wheels[2], wheels[3] };
        // Manual shifting keeps the gear at 3 as set.
        drivetrain.automatic = false;
        drivetrain.gear = 3;
        Frames(1);
        float idle = drivetrain.rpm;
        for (int i = 0; i < 250; i++)
        {
            // Throttle is set before every frame, for 250 frames.
            drivetrain.throttle = 1f;
            Frames(1);
        }
        Assert.True(body.velocity.z > 8f);
        Assert.True(Mathf.Abs(body.velocity.x) < 0.01f);
        Assert.True(drivetrain.rpm > idle + 500f);
        // The rear wheel's rim speed exceeds the body speed, a positive slip that must stay under
        // 0.2.
        Assert.True(wheels[2].angularVelocity * wheels[2].radius > body.velocity.z);
        Assert.InRange(wheels[2].slipRatio, 0f, 0.2f);
    }

    [Fact]
    public void BrakesBringTheCarToRestWithoutReversing()
    {
        Roll(10f);
        // Tracks the lowest forward speed, which must never fall below -0.01.
        float slowest = 10f;
        foreach (Wheel w in wheels)
        {
            w.brake = 1f;
        }
        for (int i = 0; i < 200; i++)
        {
            Frames(1);
            slowest = Mathf.Min(slowest, body.velocity.z);
        }
        Assert.True(body.velocity.magnitude < 0.01f);
        Assert.True(slowest > -0.01f);
        Assert.All(wheels, w => Assert.InRange(w.angularVelocity, -0.01f, 0.01f));
    }

    [Fact]
    public void SteeringTurnsTowardsTheSideSteered()
    {
        Roll(10f);
        // Positive steering must yaw the car to between 10 and 90 degrees and move it towards +x;
        // negative steering then brings the yaw to between 270 and 350.
        wheels[0].steering = wheels[1].steering = 0.5f;
        Frames(50);
        Assert.InRange(body.transform.eulerAngles.y, 10f, 90f);
        Assert.True(body.velocity.x > 1f);
        wheels[0].steering = wheels[1].steering = -0.5f;
        Frames(150);
        Assert.InRange(body.transform.eulerAngles.y, 270f, 350f);
    }

    [Fact]
    public void AWheelInTheAirReportsNoCompressionAndStillSpins()
    {
        // Five units up puts every wheel out of ground reach, so compression and slipVelo read 0
        // while the 500 drive torque spins wheel 2 past 10.
        body.transform.position += new Vector3(0f, 5f, 0f);
        body.velocity = Vector3.zero;
        wheels[2].driveTorque = 500f;
        Frames(5);
        Assert.All(wheels, w => Assert.Equal(0f, w.compression));
        Assert.Equal(0f, wheels[2].slipVelo);
        Assert.True(wheels[2].angularVelocity > 10f);
    }

    [Fact]
    public void AnAntiRollInputRaisesOneWheelsLoadAndLowersTheOthers()
    {
        // Opposite forces on the two front wheels, 3000 up-pushing on the left and -3000 on the
        // right.
        wheels[0].suspensionForceInput = 3000f;
        wheels[1].suspensionForceInput = -3000f;
        Frames(100);
        // The left front is pushed up harder, so that side of the body rises and the car rolls.
        Assert.True(wheels[0].transform.position.y > wheels[1].transform.position.y + 0.02f);
        Assert.True(wheels[0].compression < wheels[1].compression);
    }

    [Fact]
    public void ARolledCarComesBackLevelOnItsAntiRollBarsWithinASecond()
    {
        // The menu gives the bars the Volkswagen's stiffness; it stays in the main menu.
        mManager menu = new GameObject("ControlCenter").AddComponent<mManager>();
        menu.enabled = false;
        menu.choosenCar = 2;
        // Axle 0 pairs wheels 0 and 1, axle 1 pairs wheels 2 and 3.
        for (int axle = 0; axle < 2; axle++)
        {
            AntiRollBar bar = body.gameObject.AddComponent<AntiRollBar>();
            bar.wheel1 = wheels[axle * 2];
            bar.wheel2 = wheels[axle * 2 + 1];
        }
        Roll(20f);
        // An angular velocity equal to the unit forward vector rolls the body at 1 rad/s about its
        // long axis.
        body.angularVelocity = body.transform.forward;
        Frames(50);
        for (int i = 0; i < 25; i++)
        {
            Frames(1);
            float roll = body.transform.eulerAngles.z;
            // Min folds a roll of, say, 359.7 to 0.3, so each of these 25 frames must be within
            // 0.5 degrees of level.
            Assert.True(Mathf.Min(roll, 360f - roll) < 0.5f, "rolled " + roll);
        }
    }
}
