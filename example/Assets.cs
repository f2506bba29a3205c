/*
 * Builds all of the game's data in memory, with no art files. Create fills the shared cars and
 * maps arrays from the static tables. Each car gets its sound settings and its skins, and each
 * skin gets its materials, colour packs and a car model registered as a prefab. Sprites are cached
 * by name, so asking again for a name returns the same object, while every Clip call makes a new
 * clip. Create must run before any Sprite call, because it creates the cache, and cars are built
 * before maps because CreateMap picks its cars out of the cars array by index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The game's assets with blank placeholder art: seven cars with their skins, models, paint and
/// sounds, and nine maps with two types of four sections, each with its medal times.
/// </summary>
static class Assets
{
    /// <summary>
    /// Distance along the road from the start point to the finish trigger; the map scenes place the
    /// road, barriers and finish from it.
    /// </summary>
    public const float trackLength = 250;
    public static CarInfo[] cars;
    public static MapInfo[] maps;
    static Dictionary<string, Sprite> sprites;

    /// <summary>
    /// On a miss the assignment stores the new sprite and also yields it, so the first and later
    /// calls for a name return the same instance. The dictionary only exists after Create has run.
    /// </summary>
    public static Sprite Sprite(string name) => sprites.TryGetValue(name, out var sprite) ? sprite : sprites[name] = new Sprite(name);

    public static AudioClip Clip(string name, float length = 1) => new AudioClip(name) { length = length };

    /// <summary>
    /// skins is how many entries of skinNames the car takes from the front, so 3 gives Street,
    /// Sport and Race; skinNames has five, so 5 is the most a car can get.
    /// </summary>
    static readonly (string name, int maxSpeed, float acceleration, float power, Drivetrain drivetrain, Motor.Type motor, DrivingPhysic physic, int skins)[] carData =
    {
        ("Hatchback", 170, 9.1f, 0.70f, Drivetrain.FF, Motor.Type.NaturallyAspirated, DrivingPhysic.Standard, 5),
        ("Coupe", 190, 7.6f, 0.75f, Drivetrain.FR, Motor.Type.Turbo, DrivingPhysic.Standard, 5),
        ("Roadster", 200, 6.9f, 0.80f, Drivetrain.MR, Motor.Type.NaturallyAspirated, DrivingPhysic.Porszak, 4),
        ("Rally", 185, 6.4f, 0.85f, Drivetrain._4WD, Motor.Type.Turbo, DrivingPhysic.Standard, 5),
        ("Pickup", 160, 10.2f, 0.65f, Drivetrain.FR, Motor.Type.None, DrivingPhysic.Truck, 3),
        ("Muscle", 210, 6.2f, 0.90f, Drivetrain.FR, Motor.Type.NaturallyAspirated, DrivingPhysic.Undriftable, 4),
        ("Electric", 180, 5.8f, 0.80f, Drivetrain._4WD, Motor.Type.None, DrivingPhysic.Undriftable, 3),
    };

    static readonly string[] skinNames = { "Street", "Sport", "Race", "Night", "Gold" };
    static readonly (string name, Color primary)[] paints = { ("Red", new Color(0.8f, 0.1f, 0.1f)), ("Blue", new Color(0.1f, 0.2f, 0.8f)), ("White", Color.white) };
    static readonly string[] mapNames = { "Forest", "Canyon", "Coast", "Desert", "Glacier", "Hills", "Valley", "Harbour", "Summit" };

    public static void Create()
    {
        sprites = new Dictionary<string, Sprite>();
        // Select keeps the table's order, so cars[i] is row i of carData; CreateMap depends on
        // these positions 0 to 6.
        cars = carData.Select(CreateCar).ToArray();
        // The indexed Select overload passes each name with its position, so ids run from 0 for
        // Forest to 8 for Summit.
        maps = mapNames.Select(CreateMap).ToArray();
    }

    static CarInfo CreateCar((string name, int maxSpeed, float acceleration, float power, Drivetrain drivetrain, Motor.Type motor, DrivingPhysic physic, int skins) data)
    {
        var car = ScriptableObject.CreateInstance<CarInfo>();
        ((Object)car).name = data.name;
        car.name = data.name;
        car.maxSpeed = data.maxSpeed;
        car.acceleration = data.acceleration;
        car.accelerationPower = data.power;
        car.drivetrain = data.drivetrain;
        car.motor = data.motor;
        car.physic = data.physic;
        car.wheelsRotation = new CarInfo.WheelsRotation();
        car.wheel = new CarInfo.Wheel();
        car.sound = new CarInfo.Sound
        {
            clip = Clip("Engine" + data.name),
            idle = new[] { new Vector2(0.8f, 0.9f), new Vector2(0.9f, 0.8f) },
            vmax = new[] { new Vector2(1.9f, 2f), new Vector2(2f, 1.9f) },
            gears = Enumerable.Range(0, 6).Select(i => new Vector2(0.9f + 0.1f * i, 1.6f + 0.1f * i)).ToArray(),
            slow = new Vector2(1.5f, 0.8f)
        };
        // Skin names join the car's name and the skin's, such as HatchbackStreet, and the model is
        // then named HatchbackStreetModel.
        car.skins = skinNames.Take(data.skins).Select(skin => CreateSkin(data.name + skin)).ToArray();
        return car;
    }

    static Skin CreateSkin(string name)
    {
        var skin = ScriptableObject.CreateInstance<Skin>();
        skin.name = name;
        // Each skin gets its own four new materials. The first three become the paintwork, and all
        // four go to the model's body.
        var materials = new[] { "Paint", "Trim", "Detail", "Glass" }.Select(m => new Material(m)).ToArray();
        skin.paintwork = new Paintwork { primary = materials[0], secondary = materials[1], tertiary = materials[2] };
        // One colour pack per entry in paints, so every skin has a Red, a Blue and a White
        // variant, each with a black secondary and a mid grey tertiary.
        skin.colorVariants = paints.Select(p =>
        {
            var pack = ScriptableObject.CreateInstance<ColorPack>();
            pack.name = p.name;
            pack.primary = p.primary;
            pack.secondary = Color.black;
            pack.tertiary = new Color(0.5f, 0.5f, 0.5f);
            return pack;
        }).ToArray();
        skin.model = CreateModel(name + "Model", materials);
        return skin;
    }

    /// <summary>A body with its paint materials, a box collider kept only for its size, four wheels and a light.</summary>
    static CarModel CreateModel(string name, Material[] materials)
    {
        var root = Host.Prefab(name, false);
        var model = root.Add<CarModel>();
        model.collider = root.Add<BoxCollider>();
        model.collider.enabled = false;
        model.collider.size = new Vector3(1.8f, 1.4f, 4.2f);
        model.collider.center = new Vector3(0, 0.7f, 0);
        var body = Host.Node("Body", root.transform, false).Add<MeshRenderer>();
        body.sharedMaterials = materials;
        body.size = model.collider.size;
        model.body = body.transform;
        model.renderers = new Renderer[] { body };
        // Separate material objects carrying the same names as the body's materials, so changes to
        // them leave the shared materials untouched.
        model.temporaryMaterials = materials.Select(m => new Material(m.name)).ToArray();
        // The index i names the wheels Wheel0 to Wheel3: the first two sit at z 1.3 and the last
        // two at z -1.3, left at x -0.8 and right at x 0.8.
        model.wheels = new[] { (-0.8f, 1.3f), (0.8f, 1.3f), (-0.8f, -1.3f), (0.8f, -1.3f) }.Select((p, i) =>
        {
            var wheel = Host.Node("Wheel" + i, root.transform, false).transform;
            wheel.localPosition = new Vector3(p.Item1, 0.175f, p.Item2);
            return wheel;
        }).ToArray();
        // The node is named Light45 and is handed to the CarModel.Light constructor.
        model.light = new CarModel.Light(Host.Node("Light45", root.transform, false).transform);
        return model;
    }

    static MapInfo CreateMap(string name, int id)
    {
        var map = ScriptableObject.CreateInstance<MapInfo>();
        map.name = name;
        map.landInfo = ScriptableObject.CreateInstance<LandInfo>();
        // Only ids 2 and 7, Coast and Harbour, are marked as night maps.
        map.landInfo.night = id == 2 || id == 7;
        map.landInfo.photo = Sprite(name + "Photo");
        // Iterating the string gives the characters A to D, so the previews are named like
        // ForestPreviewA to ForestPreviewD.
        map.previews = "ABCD".Select(section => Sprite(name + "Preview" + section)).ToArray();
        // Two map types, each with its own car: ids wrap round the seven cars, so for Summit (id
        // 8) the cars are index 1, Coupe, and index 4, Pickup.
        map.types = new[] { cars[id % 7], cars[(id + 3) % 7] }.Select(car => new MapInfo.MapType
        {
            car = car,
            sections = Enumerable.Range(0, 4).Select(section => new MapInfo.Section { times = new[] { 22000, 17000, 14000, 12000 } }).ToArray()
        }).ToArray();
        return map;
    }
}
