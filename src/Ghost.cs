/*
 * Records the player's car as periodic snapshots and replays such a recording as a see-through
 * ghost car. While recording, a Data sample is taken every stampDelay fixed updates into register,
 * and Save writes them as a File. Playback loads a File and keeps a sliding window of
 * ghostDataAmount samples in GhostPart. On each fixed update the Model is placed between the two
 * oldest samples: position by Lagrange interpolation, rotation and steering by linear blending.
 * Awake precomputes a cycle of per-sample frame counts that speeds up or slows down playback
 * relative to recording.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Ghost : MonoBehaviour {
  [System.Serializable]
  public class File {
    /// <summary>
    /// The playing Ghost takes this same queue by reference and dequeues from it, so the queue
    /// shrinks as playback advances.
    /// </summary>
    public readonly Queue<Data> route;
    public readonly float timeScale;

    public File(List<Data> route) {
      this.route = new Queue<Data>(route);
      this.timeScale = Engine.timeScale;
    }
    
    public float Duration {
      get {
        // Sample count times stampDelay frames per sample, scaled by the ghost time scale and
        // divided by the frame rate; it reflects the queue's current count.
        return route.Count * stampDelay * Engine.timeScaleGhost * Engine.Time.decimals / Engine.fps;
      }
    }
  }

  [System.Serializable]
  public class Data {
    /// <summary>
    /// Position and rotation are held as separate floats and rebuilt by the properties below.
    /// </summary>
    public readonly float posX;
    public readonly float posY;
    public readonly float posZ;
    readonly float rotX;
    readonly float rotY;
    readonly float rotZ;
    readonly float rotW;
    public float wheelY;

    public Vector3 Position {
      get {
        return new Vector3(posX, posY, posZ);
      }
    }

    public Quaternion Rotation {
      get {
        return new Quaternion(rotX, rotY, rotZ, rotW);
      }
    }

    public Data(Car car) {
      Vector3 position = car.rigidbody.position;
      Quaternion rotation = car.rigidbody.rotation;
      posX = position.x;
      posY = position.y;
      posZ = position.z;
      rotX = rotation.x;
      rotY = rotation.y;
      rotZ = rotation.z;
      rotW = rotation.w;
      // Only steering is stored; wheel spin is produced during playback.
      wheelY = car.readyWheelsAngle;
    }
  }

  class Model {
    public bool isSet;
    public Transform transform;
    Material[] materials;
    float oldTransparency;
    Transform[] wheels;

    public void Create() {
      int colorVariant = 0;
      Skin skin = Info.carInfo.CurrentSkin;
      // Redraws until the variant differs from the colour the player chose for this car, so the
      // ghost looks different from the player.
      do {
        colorVariant = Random.Range(0, skin.colorVariants.Length);
      } while (colorVariant == Preference.GetCarColor(Info.carInfo.CarName));
      CarModel instance = Instantiate(skin.model).GetComponent<CarModel>();
      instance.SwitchToTemporaryMaterials();
      instance.PaintTemporaryMaterials(skin.paintwork, skin.colorVariants[colorVariant]);
      transform = instance.transform;
      wheels = instance.wheels;
      materials = instance.temporaryMaterials;
      materials.ForEach(material => { material.SetInt("_ZWrite", 1); });
      // Removes only the CarModel component; the instantiated object, its wheels and materials
      // stay in use.
      Destroy(instance);
      isSet = true;
    }

    public void SetPosition(Vector3 position) {
      transform.position = position;
      SetTransparency(Vector3.Distance(Library.car.transform.position, position));
    }

    void SetTransparency(float distance) {
      // Alpha grows with distance to the player's car and is capped at full opacity from 5 units
      // on, e.g. 2.5 units gives 0.5.
      float transparency = distance / 5;
      if (transparency > 1) {
        transparency = 1;
      }
      // Skips updating every material when alpha is unchanged, as it is whenever the ghost stays 5
      // or more units away.
      if (transparency == oldTransparency) {
        return;
      }
      materials.ForEach(material => { material.color = ColorUtils.SetAlfa(material.color, transparency); });
      oldTransparency = transparency;
    }

    public void RotateWheels(float x, float y) {
      Quaternion wheelRotation = Quaternion.Euler(x, y, 0);
      // The first two wheels take spin and steering, the last two only spin.
      for (int i = 0; i < 2; i++) {
        wheels[i].localRotation = wheelRotation;
      }
      wheelRotation = Quaternion.Euler(x, 0, 0);
      for (int i = 2; i < 4; i++) {
        wheels[i].localRotation = wheelRotation;
      }
    }
  }

  class GhostPart {
    /// <summary>
    /// Holds samples whose rotation and wheel angle are still pending; after PrepareGhost it trails
    /// the position arrays by two samples.
    /// </summary>
    readonly Queue<Data> subroute = new Queue<Data>();

    readonly float[] xValues = new float[ghostDataAmount];
    readonly float[] yValues = new float[ghostDataAmount];
    readonly float[] zValues = new float[ghostDataAmount];
    Quaternion rotation;
    float wheelY;

    Quaternion oldRotation;
    float oldWheelY;
    public int count;

    public void Add(Data data) {
      xValues[count] = data.posX;
      yValues[count] = data.posY;
      zValues[count] = data.posZ;
      subroute.Enqueue(data);
      count++;
    }

    /// <summary>
    /// Shifts out the oldest position and moves the rotation pair forward one sample; Dequeue
    /// throws once the queue is empty, which SetData turns into a stop.
    /// </summary>
    public void Remove() {
      for (int i = 0; i < count - 1; i++) {
        xValues[i] = xValues[i + 1];
        yValues[i] = yValues[i + 1];
        zValues[i] = zValues[i + 1];
      }
      count--;
      UpdateValues(subroute.Dequeue());
    }

    /// <summary>
    /// Progress runs over (0, 1], so the curve is read between nodes 0 and 1 while later nodes only
    /// shape it.
    /// </summary>
    public Vector3 GetPosition(float progress) {
      return new Vector3(
        LagrangeInterpolation(xValues, progress),
        LagrangeInterpolation(yValues, progress),
        LagrangeInterpolation(zValues, progress)
      );
    }

    public Quaternion GetRotation(float progress) {
      return Quaternion.Lerp(oldRotation, rotation, progress);
    }

    public float GetWheelY(float progress) {
      return Mathf.Lerp(oldWheelY, wheelY, progress);
    }

    public void UpdateValues() {
      UpdateValues(subroute.Dequeue());
    }

    void UpdateValues(Data data) {
      oldRotation = rotation;
      oldWheelY = wheelY;
      rotation = data.Rotation;
      wheelY = data.wheelY;
    }

    /// <summary>
    /// Evaluates the polynomial through (0, ys[0]) … (count-1, ys[count-1]) at x. Each basis term l
    /// is 1 at its own node and 0 at the others, so x = 1 returns ys[1]; with count 1 the result is
    /// ys[0].
    /// </summary>
    public float LagrangeInterpolation(float[] ys, float x) {
      float result = 0f;
      float l;
      for (int j = 0; j < count; j++) {
        l = 1f;
        for (int i = 0; i < count; i++) {
          if (i != j) {
            l *= (x - i) / (j - i);
          }
        }
        result += l * ys[j];
      }
      return result;
    }
  }

  const int stampDelay = 10;
  const int ghostDataAmount = 5;

  Queue<Data> route;
  Model model;

  /// <summary>
  /// True selects the bundled ghost: for any preference beyond Fastest, or for Fastest while the
  /// map's platinum medal is not earned.
  /// </summary>
  public bool GetBuildInGhost() {
    return Preference.carGhost > Preference.CarGhost.Fastest ||
           Preference.carGhost == Preference.CarGhost.Fastest && !Info.Map.medal.Platinum.ToBool();
  }

  bool isPlaying;
  GhostPart ghostPart;

  byte[] updateDelays = { stampDelay };
  int updateDelaysAmount = 1;

  void Awake() {
    if (Info.freeRide || Preference.carGhost == Preference.CarGhost.Disabled) {
      return;
    }
    // The ratio of ghost to game time scale, further scaled for Silver and Gold; exactly 1 keeps
    // the default single delay of stampDelay.
    float multiplier = Engine.timeScaleGhost / Engine.timeScale;
    if (Preference.carGhost == Preference.CarGhost.Silver || Preference.carGhost == Preference.CarGhost.Gold) {
      multiplier *= Engine.medalsMultiplier[(int)Preference.carGhost - 2];
    }
    if (multiplier == 1) {
      return;
    }
    float delay = stampDelay * multiplier;
    int delayInt = (int)delay;
    float decimalPart;
    // Fraction is the share of samples using delayInt frames; the rest use delayInt + 1, so the
    // average equals delay. Rounding to five decimals trims float noise.
    float fraction = decimalPart = Mathf.Round((1 - (delay - delayInt)) * 100000) / 100000;

    int denominator = 1;
    // Writes fraction as decimalPart / denominator, multiplying by stampDelay, which is 10, once
    // per decimal place.
    while (decimalPart != (int)decimalPart) {
      decimalPart *= 10;
      denominator *= stampDelay;
    }
    
    int gcd = MathUtils.GCD(denominator, (int)decimalPart);

    denominator /= gcd;

    // The reduced denominator is the length of the cycle, e.g. 50000 for 0.22222.
    updateDelaysAmount = denominator;
    updateDelays = new byte[updateDelaysAmount];

    float count = 0;
    byte delayByte = (byte)delayInt;

    // Example: delay 12.5 gives fraction 0.5 and denominator 10, which gcd 5 reduces to 2; the
    // loop fills 13, then 12, averaging 12.5.
    for (int i = 0; i < updateDelaysAmount; i++) {
      count = Mathf.Round((count + fraction) * 100000) / 100000;
      if (count >= 1) {
        count--;
        updateDelays[i] = delayByte;
      } else {
        updateDelays[i] = (byte)(delayByte + 1);
      }
    }
  }

  static string GetFileName(bool buildInGhost) {
    return "CarGhost/" + (buildInGhost ? "BuildIn" : "Your") + "/" + Info.MapName;
  }

  public void CreateModel() {
    if (!isPlaying) {
      return;
    }
    model.Create();
  }

  readonly WaitForFixedUpdate wait = new WaitForFixedUpdate();

  float lastWheelsXAngle = -90;

  public void Play() {
    if (Info.freeRide || Preference.carGhost == Preference.CarGhost.Disabled) {
      return;
    }
    bool buildInGhost = GetBuildInGhost();
    if (!buildInGhost && !Info.Map.IsPlayed) {
      return;
    }
    // On any failure, falls back to the bundled ghost only when the preference is Fastest; a
    // second failure leaves the ghost off.
    try { PrepareGhost(buildInGhost); } catch {
      try {
        if (Preference.carGhost == Preference.CarGhost.Fastest) {
          PrepareGhost(true);
        }
      } catch {}
    }
  }

  IEnumerator Playing() {
    int delay;
    int delayId = 0;

    // Steps through the delay cycle and slides the sample window; the first call starts at index 1
    // modulo the cycle length.
    void ChangeDelaysAmount() {
      delayId = (delayId + 1) % updateDelaysAmount;
      delay = updateDelays[delayId];

      SetData();
    }

    ChangeDelaysAmount();
    int breakTime = 1;
    while (isPlaying) {
      if (model.isSet) {
        // Progress runs 1/delay … 1, e.g. 1/12 to 12/12, reaching the next sample just as the
        // window slides. Before CreateModel, samples advance but nothing is drawn.
        UpdateModel(breakTime / (float)delay);
      }
      if (breakTime < delay) {
        breakTime++;
        yield return wait;
      } else {
        ChangeDelaysAmount();
        breakTime = 1;
        yield return wait;
      }
    }
  }

  void PrepareGhost(bool buildInGhost) {
    File file = Storage.DeserializeFile<File>(GetFileName(buildInGhost));
    route = file.route;
    model = new Model();
    ghostPart = new GhostPart();
    // A recording shorter than ghostDataAmount throws here, which Play handles.
    for (int i = 0; i < ghostDataAmount; i++) {
      ghostPart.Add(route.Dequeue());
    }
    // Two calls fill both the old and the current rotation so that, after each slide, the blended
    // pair lines up with position nodes 0 and 1.
    ghostPart.UpdateValues();
    ghostPart.UpdateValues();
    isPlaying = true;
    StartCoroutine(Playing());
  }

  public static File GetGhostFile(bool buildInGhost) {
    return Storage.DeserializeFile<File>(GetFileName(buildInGhost));
  }

  void SetData() {
    try {
      ghostPart.Remove();
    } catch {
      Stop();
    }
    // Once the route runs out, Add fails silently and the window shrinks until Remove empties it.
    try {
      ghostPart.Add(route.Dequeue());
    } catch { }
  }

  public void Stop() {
    isPlaying = false;
  }

  void UpdateModel(float progress) {
    model.SetPosition(ghostPart.GetPosition(progress));
    model.transform.rotation = ghostPart.GetRotation(progress);
    model.RotateWheels(lastWheelsXAngle, ghostPart.GetWheelY(progress));
    // Spin advances 9 degrees per fixed update from -90.
    lastWheelsXAngle = (lastWheelsXAngle + 9) % 360;
  }

  public void Record() {
    isRecording = true;
    StartCoroutine(Recording());
  }

  readonly List<Data> register = new List<Data>(1024);
  bool isRecording;

  /// <summary>
  /// Takes one sample immediately, then one every stampDelay fixed updates.
  /// </summary>
  IEnumerator Recording() {
    SaveCurrentState();
    byte delay = stampDelay;
    byte breakTime = 1;
    while (isRecording) {
      if (breakTime >= delay) {
        breakTime = 1;
        SaveCurrentState();
      } else {
        breakTime++;
      }
      yield return wait;
    }
  }

  public void Save() {
    // Always writes the player's own file for this map, the one read when GetBuildInGhost is
    // false.
    Storage.SerializeToFile(GetFileName(false), new File(register));
  }

  void SaveCurrentState() {
    register.Add(new Data(Library.car));
  }

  public void StopRecording() {
    isRecording = false;
  }
}
