/*
 * Builds the whole scene in a fixed order: manager, flat terrain, four rivals, markers, four cars,
 * the main camera with its effects, scenery with a trigger, an orbit camera and a reset point.
 * Every top-level object goes into roots through Root. Children made by Child are not listed there
 * and are reached through their parents. The cars and the trigger are kept in static fields for
 * the host, which picks the active car by index into cars. Placeholders fills the public art
 * fields of the manager, the damage components and the sound controllers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the objects that the scripts find by name and tag, with the values that the scene's
/// inspector would hold. Art is a blank placeholder: textures and clips named after their fields,
/// empty meshes.
/// </summary>
public static class Scene
{
    /// <summary>The objects at the top of the scene, for the host to look through.</summary>
    public static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Ordered Renault, Car4, Gablota, audi; the host reads cars[choosenCar - 1], so choosenCar 1
    /// is the Renault and 4 the audi.
    /// </summary>
    public static GameObject[] cars;
    public static GameObject trigger;

    public static void Build()
    {
        PlayerLoop.Reset();
        // Cleared so a second Build neither keeps the old objects in the list the host searches
        // nor shifts the car positions, which are counted from this list.
        roots.Clear();

        mManager manager = Root("ControlCenter").AddComponent<mManager>();
        manager.kf_comp = 1f;
        Placeholders(manager);

        GameObject ground = Root("Terrain");
        // The terrain sits at y 10.8, and every height is 0.034 of its 200 m height, which is 6.8
        // m. The ground is therefore flat at 17.6, the height the scenery is placed at, and the
        // cars and rivals start at 18.25, 0.65 above it.
        ground.transform.position = new Vector3(0f, 10.8f, 0f);
        TerrainData data = new TerrainData();
        data.heightmapResolution = 513;
        // One metre a height sample, as the carving takes a sample for a metre.
        data.size = new Vector3(512f, 200f, 512f);
        data.SetAlphamapResolution(128, 2);
        float[,] heights = new float[513, 513];
        for (int z = 0; z < 513; z++)
            for (int x = 0; x < 513; x++)
                heights[z, x] = 0.034f;
        data.SetHeights(0, 0, heights);
        ground.AddComponent<Terrain>().terrainData = data;

        string[] bodies = { "M_esh254", "Mesh_254", "Mesh254", "Mesh2_54" };
        GameObject[] rivals = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            rivals[i] = Root("UFO" + (i + 1));
            rivals[i].tag = "Enemy";
            // Rivals stand 3 m apart along -x, at x = 0, -3, -6 and -9.
            rivals[i].transform.position = new Vector3(-3f * i, 18.25f, 21.2f);
            Child(rivals[i], bodies[i]).AddComponent<MeshRenderer>();
        }
        Root("StartBlock");
        Root("StartBlock2");
        Root("Stopor");
        for (int i = 0; i < 3; i++)
        {
            Root("Obstacle" + i).tag = "q";
        }

        cars = new[]
        {
            Car("Renault", typeof(CarDamage2), "Dummy", "mashina m_ashina mashin_a mas_hina", rivals),
            Car("Car4", typeof(VWDamage), "Volskwagen", "aluminium backlght black body chrome glass glassblk headglas nplate plastbri plastic rearlght braklght Object01 headlght aluminiu_m2 backlgh_t2 blac_k2 bod_y2 chrom_e2 glas_s2 glassbl_k2 nplat_e2 plastbr_i2 plasti_c2 rearlgh_t2 braklgh_t2 a_luminium b_lack b_ody c_hrome g_lass g_lassblk h_eadglas n_plate p_lastbri p_lastic h_eadlght al_uminium bl_ack bo_dy br_aklght ch_rome gl_ass he_adglas np_late pl_astbri pl_astic re_arlght ba_cklght", rivals),
            Car("Gablota", typeof(GDamage), "mcLaren", "bonnet_ok bump_front chassis stukladole bump_rear bump_rear_ chassis_ stukladole_ bumpfront chssis bonnetok cassis_", rivals),
            Car("audi", typeof(AudiDamage), "CarAU_DI", "Object05 Layer0 Object08 Object09 Object13 Object14 Object15 Object16 L_ayer0 O_bject05 O_bject08 O_bject09 O_bject16 Ob_ject14 Ob_ject15 Lay_er0 Obj_ect05 Obj_ect14 Obj_ect15 Ob_ject05 La_yer0 Ob_ject16 Ob_ject09 Ob_ject08 Object10", rivals),
        };
        // Only the first of the Renault's four bodies shows at start.
        Transform dummy = cars[0].transform.FindChild("Dummy");
        // The Dummy parts are made in the order of the parts string, so child 0 is the first name
        // and children 1 to 3 are hidden.
        for (int i = 1; i < 4; i++)
        {
            dummy.GetChild(i).GetComponent<MeshRenderer>().enabled = false;
        }

        GameObject cam = Root("Main Camera");
        cam.AddComponent<Camera>();
        // The follow camera starts on the Renault whichever car is chosen.
        cam.AddComponent<CarCamera>().target = cars[0].transform;
        EffectController effects = cam.AddComponent<EffectController>();
        // The effects are added to the same camera and handed to EffectController by field, so it
        // switches these exact components.
        effects.generate2dReflection = cam.AddComponent<Generate2DReflection>();
        effects.glowEffect = cam.AddComponent<GlowEffectThreshold_26>();
        effects.motionBlur = cam.AddComponent<MotionBlurEdge>();
        effects.colorCorrection = cam.AddComponent<ColorCorrectionEffect>();

        // Scenery of three small meshes under two materials, which CombineChildren merges.
        GameObject scenery = Root("Scenery");
        scenery.transform.position = new Vector3(250f, 17.6f, 250f);
        scenery.AddComponent<CombineChildren>();
        Material stone = new Material { name = "stone" }, moss = new Material { name = "moss" };
        for (int i = 0; i < 3; i++)
        {
            GameObject rock = Child(scenery, "Rock" + i);
            // Rocks at local x 0, 4 and 8, which is world x 250, 254 and 258.
            rock.transform.localPosition = new Vector3(4f * i, 0f, 0f);
            // Four vertices and two triangles, one triangle per sub-mesh.
            Mesh mesh = new Mesh { name = "rock", vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) } };
            mesh.subMeshCount = 2;
            mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
            mesh.SetTriangles(new[] { 0, 2, 3 }, 1);
            rock.AddComponent<MeshFilter>().sharedMesh = mesh;
            // Rock0 has a material for each of its two sub-meshes, stone and moss; Rock1 and Rock2
            // have stone only, though they also hold two sub-meshes.
            rock.AddComponent<MeshRenderer>().sharedMaterials = i == 0 ? new[] { stone, moss } : new[] { stone };
        }
        trigger = Root("Trigger");
        // The host's trigger command sends its messages to this object, whose DisableObjects works
        // on the scenery.
        trigger.AddComponent<DisableObjects>().theObject = scenery;

        GameObject orbit = Root("Camera2");
        // 10 m behind the scenery along z and 7.4 m above it.
        orbit.transform.position = new Vector3(250f, 25f, 240f);
        orbit.AddComponent<Camera>();
        orbit.AddComponent<CamRotate>().target = scenery.transform;

        GameObject resetTarget = Root("ResetTarget");
        resetTarget.transform.position = new Vector3(30f, 5f, 30f);
        Root("Reset").AddComponent<resetCar>().target = resetTarget.transform;
    }

    static GameObject Root(string name)
    {
        // Root is the only way into roots, so a top-level object made any other way is invisible
        // to the host's search.
        GameObject g = new GameObject(name);
        roots.Add(g);
        return g;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject g = new GameObject(name);
        // Local position and rotation are set after parenting, so the child starts exactly at the
        // parent's origin and heading, whatever the parent's transform.
        g.transform.parent = parent.transform;
        g.transform.localPosition = Vector3.zero;
        g.transform.localRotation = Quaternion.identity;
        return g;
    }

    /// <summary>A car of about 1500 kg on four wheels, rear-driven, with its damage parts.</summary>
    static GameObject Car(string name, Type damage, string partsRoot, string parts, GameObject[] rivals)
    {
        GameObject car = Root(name);
        car.tag = "FocusedCar";
        // x is 10 times the number of roots including this car. Twelve roots come before the cars
        // (ControlCenter, Terrain, four rivals, three markers, three obstacles), so the cars start
        // at x 130, 140, 150 and 160.
        car.transform.position = new Vector3(10f * roots.Count, 18.25f, 10f);
        Rigidbody body = car.AddComponent<Rigidbody>();
        body.mass = 1500f;
        body.inertiaTensor = new Vector3(2800f, 3000f, 750f);
        BoxCollider shape = car.AddComponent<BoxCollider>();
        shape.center = new Vector3(0f, 0.25f, 0f);
        shape.size = new Vector3(1.8f, 1.2f, 4.2f);
        CarController controller = car.AddComponent<CarController>();
        // The damage type is passed in, so each car gets its own damage script, with placeholder
        // art.
        Placeholders(car.AddComponent(damage));
        GameObject details = Child(car, partsRoot);
        // Split on single spaces; each name becomes a part under partsRoot with an empty mesh and
        // a renderer.
        foreach (string part in parts.Split(' '))
        {
            GameObject p = Child(details, part);
            p.AddComponent<MeshFilter>();
            p.AddComponent<MeshRenderer>();
        }

        Wheel[] wheels = new Wheel[4];
        string[] wheelNames = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
        for (int i = 0; i < 4; i++)
        {
            GameObject w = Child(car, wheelNames[i]);
            // Even indices are left (x -0.8) and odd ones right (0.8). The first two are front (z
            // 1.3) and the last two rear (z -1.3). So WheelFL is at (-0.8, -0.2, 1.3) and WheelRR
            // at (0.8, -0.2, -1.3).
            w.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, -0.2f, i < 2 ? 1.3f : -1.3f);
            wheels[i] = w.AddComponent<Wheel>();
            // The front wheels steer, the rear ones hold the handbrake.
            wheels[i].maxSteeringAngle = i < 2 ? 28f : 0f;
            wheels[i].handbrakeFrictionTorque = i < 2 ? 0f : 3000f;
        }
        GameObject centre = Child(car, "CenterOfMass");
        centre.transform.localPosition = new Vector3(0f, -0.3f, 0f);
        controller.centerOfMass = centre.transform;
        controller.wheels = wheels;
        controller.T_G = rivals;

        // Drivetrain is looked up, not added, so it has to be on the car already by this point.
        Drivetrain drivetrain = car.GetComponent<Drivetrain>();
        // Seven ratios: a negative one, a zero, then five positive ones falling from 1.5 to 0.75.
        drivetrain.gearRatios = new[] { -2.9f, 0f, 1.5f, 1.2f, 1f, 0.85f, 0.75f };
        // Only the rear wheels, indices 2 and 3, are listed as powered.
        drivetrain.poweredWheels = new[] { wheels[2], wheels[3] };
        // Axle 0 links wheels 0 and 1 at the front; axle 1 links wheels 2 and 3 at the rear.
        for (int axle = 0; axle < 2; axle++)
        {
            AntiRollBar bar = car.AddComponent<AntiRollBar>();
            bar.wheel1 = wheels[axle * 2];
            bar.wheel2 = wheels[axle * 2 + 1];
        }
        car.AddComponent<AerodynamicResistance>();
        GameObject wing = Child(car, "Wing");
        wing.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        wing.AddComponent<Wing>();
        Placeholders(car.AddComponent<SoundController>());
        return car;
    }

    /// <summary>Textures and clips named after their fields, plain styles, and empty lists where
    /// the inspector holds none.</summary>
    static void Placeholders(Component c)
    {
        // GetFields returns public fields only, so private fields keep their values.
        foreach (FieldInfo f in c.GetType().GetFields())
        {
            // Arrays are only filled when null, but textures, clips and styles are replaced even
            // when already set. The type must match exactly, so a field declared as a subclass of
            // Texture is not filled.
            if (f.FieldType.IsArray && f.GetValue(c) == null)
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.FieldType == typeof(Texture))
                f.SetValue(c, new Texture { name = f.Name });
            else if (f.FieldType == typeof(AudioClip))
                f.SetValue(c, new AudioClip { name = f.Name });
            else if (f.FieldType == typeof(GUIStyle))
                f.SetValue(c, new GUIStyle { name = f.Name });
        }
    }
}
