/*
 * Counts race time in fixed steps between Launch and Stop and converts between that time, integer
 * scores and text. The nested Clock splits seconds into minutes, seconds and hundredths and prints
 * them as mm:ss.hh.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    [Header("State")]
    [SerializeField] float time;

    bool stop = true;
    Clock clock;

    private void Awake() => clock = new Clock();

    void FixedUpdate()
    {
        if (stop) return;
        // Rounding to Engine.Time.decimals after each step keeps float error from adding up.
        time = Mathf.Round((time + Engine.realSecondsPerFrame) * Engine.Time.decimals) / Engine.Time.decimals;
    }

    public void Launch() => stop = false;
    public void Stop() => stop = true;

    public void AddTime(float value) => time += value;
    public void AddScore(int value) => time += ConvertScoreToSeconds(value);
    /// <summary>
    /// Score is time scaled by decimals and timeScale, rounded to an integer; ConvertScoreToSeconds
    /// goes the other way.
    /// </summary>
    public int GetScore() => Mathf.RoundToInt(time * Engine.Time.decimals * Engine.timeScale);

    public static string ConvertScoreToMinutes(int score)
    {
        return ConvertSecondsToMinutes(ConvertScoreToSeconds(score));
    }
    public static float ConvertScoreToSeconds(int score)
    {
        float time = score * Engine.timeMultiplier / Engine.Time.decimals;
        // Rounds the seconds to visibleDecimals places.
        return Mathf.Round(time * Engine.Time.visibleDecimals) / Engine.Time.visibleDecimals;
    }

    public static string ConvertSecondsToMinutes(float time)
    {
        return new Clock(time).ToString();
    }

    public float GetTimeInSeconds() => time;
    /// <summary>
    /// Returns the same Clock each call, so a kept reference changes on the next call.
    /// </summary>
    public Clock GetTimeInMinutes() { clock.Update(time); return clock; }

    public class Clock
    {
        public int milliseconds;
        public int seconds;
        public int minutes;

        public Clock() { }
        public Clock(float time) => Update(time);
        public Clock(int milliseconds, int seconds, int minutes)
        {
            this.milliseconds = milliseconds;
            this.seconds = seconds;
            this.minutes = minutes;
        }

        /// <summary>
        /// The milliseconds field holds hundredths, hence the 0.01 factor.
        /// </summary>
        public float ToNumber() => minutes*60 + seconds + milliseconds * 0.01f;

        public void Update(float time)
        {
            // Rounded to hundredths first, so 59.996 carries into 01:00.00.
            int hundredths = Mathf.RoundToInt(time * 100);
            // For 125.4 s: hundredths 12540, whole seconds 125, giving 2 minutes, 5 seconds and
            // 40, shown as 02:05.40.
            int intTime = hundredths / 100;
            minutes = intTime / 60;
            seconds = intTime % 60;
            milliseconds = hundredths % 100;
        }
        public override string ToString() => $"{NumToStr(minutes)}:{NumToStr(seconds)}.{NumToStr(milliseconds)}";

        /// <summary>
        /// Pads one digit with a zero, so 5 prints as 05.
        /// </summary>
        private string NumToStr(int num) => (num < 10 ? "0" : "") + num;
    }
}
