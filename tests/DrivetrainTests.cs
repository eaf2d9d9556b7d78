using UnityEngine;
using Xunit;

/// <summary>Drivetrain on a car built from the stand-in objects, its wheels held at a set speed.</summary>
public class DrivetrainTests
{
    Drivetrain drivetrain;
    Wheel[] wheels = new Wheel[2];

    public DrivetrainTests()
    {
        PlayerLoop.Reset();
        // The menu is only looked up; it stays in the main menu, so the car's figures are kept.
        new GameObject("ControlCenter").AddComponent<mManager>().enabled = false;
        GameObject car = new GameObject("Car");
        car.AddComponent<Rigidbody>();
        drivetrain = car.AddComponent<Drivetrain>();
        drivetrain.gearRatios = new[] { -2.9f, 0f, 2.66f, 1.78f, 1.3f, 1f };
        for (int i = 0; i < 2; i++)
        {
            // Not under the body, so only the drivetrain moves them.
            wheels[i] = new GameObject("Wheel" + i).AddComponent<Wheel>();
        }
        drivetrain.poweredWheels = wheels;
    }

    void Run(float rpm, float throttle, int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            foreach (Wheel w in wheels)
            {
                w.angularVelocity = rpm * 2f * Mathf.PI / 60f / (drivetrain.gearRatios[drivetrain.gear] * drivetrain.finalDriveRatio);
            }
            drivetrain.throttle = throttle;
            PlayerLoop.Frame();
        }
    }

    float EngineTorque()
    {
        float ratio = drivetrain.gearRatios[drivetrain.gear] * drivetrain.finalDriveRatio;
        return wheels[0].driveTorque * 2f / ratio - (drivetrain.engineBaseFriction + drivetrain.rpm * drivetrain.engineRPMFriction);
    }

    [Fact]
    public void TorqueFollowsTheCurveUpToMaxRpmAndFadesPastIt()
    {
        drivetrain.automatic = false;
        drivetrain.gear = 3;
        Run(2000f, 1f, 2);
        Assert.Equal(2000f, drivetrain.rpm, 0);
        Assert.Equal(498f, EngineTorque(), 0);
        Run(4000f, 1f, 2);
        Assert.Equal(664f, EngineTorque(), 0);
        Run(5000f, 1f, 2);
        Assert.Equal(317000f / (5000f * 2f * Mathf.PI / 60f), EngineTorque(), 0);
        Run(6500f, 1f, 2);
        Assert.InRange(EngineTorque(), 1f, 300f);
        Run(6600f, 1f, 2);
        Assert.Equal(0f, EngineTorque(), 1);
        // No throttle leaves only the engine's friction, against the spin.
        Run(3000f, 0f, 2);
        Assert.Equal(0f, wheels[0].driveTorque);
        Assert.True(wheels[0].driveFrictionTorque > 0f);
    }

    [Fact]
    public void ConditionLostPointByPointCutsTheEngineAsMuchAsOneDrop()
    {
        mManager menu = GameObject.Find("ControlCenter").GetComponent<mManager>();
        menu.mainMenu = false;
        for (int condition = 99; condition >= 80; condition--)
        {
            menu.CarCondition = condition;
            Run(2000f, 1f, 1);
        }
        Assert.Equal(317000f * 0.9f, drivetrain.maxPower, 0);
        Assert.Equal(664f * 0.9f, drivetrain.maxTorque, 1);
    }

    [Fact]
    public void TheAutomaticBoxShiftsWithRpmAndTogglesReverseAtIdle()
    {
        drivetrain.gear = 3;
        Run(3300f, 0f, 1);
        Assert.Equal(4, drivetrain.gear);
        drivetrain.throttleInput = 1f;
        Run(5000f, 0f, 1);
        Assert.Equal(4, drivetrain.gear);
        drivetrain.throttleInput = 0f;
        Run(1500f, 0f, 1);
        Assert.Equal(3, drivetrain.gear);
        Run(1500f, 0f, 3);
        Assert.Equal(2, drivetrain.gear);
        drivetrain.throttleInput = -0.5f;
        Run(500f, 0f, 1);
        Assert.Equal(0, drivetrain.gear);
        drivetrain.ShiftUp();
        drivetrain.ShiftUp();
        drivetrain.automatic = false;
        Run(1000f, 0f, 1);
        Assert.Equal(2, drivetrain.gear);
        Assert.Equal(0f, drivetrain.slipRatio);
    }
}
