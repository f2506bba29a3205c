/*
 * Plays one looping engine clip and reshapes its pitch on every physics step from the Motor.Sound
 * that Car passes in. Begin builds four Clip objects, each wrapping a pitch strategy, and starts
 * playback. Play(Motor.Sound) then picks a clip, calling its Begin only when the clip changes, and
 * eases the source pitch toward that clip's target. The static _this, set by the last Begin, lets
 * the nested pitch classes read the audio source and current sound and switch clips. Pedal state
 * is read from Library.car.
 */
using System;
using UnityEngine;

public class CarAudio : MonoBehaviour
{
    [Header("Requirement")]
    public AudioSource audioSource;

    private Clip currentClip, idle, v_max, gears, slowingDown;

    private static CarAudio _this;

    public Motor.Sound sound;

    public float currentPitch;

    public void Begin(CarInfo info)
    {
        _this = this;

        CarInfo.Sound sound = info.sound;
        // Each pitch pair sweeps over 1.536 seconds, then the clip moves to the next pair in a
        // cycle.
        idle = new Clip(new MultiFramePitch(sound.idle, 1.536f /*50fps*/));
        v_max = new Clip(new MultiFramePitch(sound.vmax, 1.536f /*50fps*/));
        gears = new Clip(new GearPitch(sound.gears));
        // This lasts 0.36 * 50 = 18 seconds, after which ClipEndCondition switches to the idle
        // clip.
        slowingDown = new Clip(new SimplePitch(
            sound.slow,
            0.36f * Engine.fps, //Picked that coefficient by trying to create optimal timing
            new ClipEndCondition(idle)
            ));

        lastAction = PlayGears;
        audioSource.clip = sound.clip;
        audioSource.Play();
        Play(idle);
    }

    /// <summary>
    /// Idle and V_Max sounds map straight to their clips. With no pedal pressed, any clip other
    /// than idle gives way to slowing down. Otherwise a debounced choice between the two gear
    /// variants is made.
    /// </summary>
    public void Play(Motor.Sound sound)
    {
        this.sound = sound;

        if (sound.type == Motor.Sound.Type.Idle)
        {
            Play(idle);
        }
        else if (sound.type == Motor.Sound.Type.V_Max)
        {
            Play(v_max);
        }
        else if (!Library.car.gasPressed && !Library.car.brakePressed)
        {
            if (currentClip != idle)
                Play(slowingDown);
        }
        else
        {
            Action action;
            if (sound.IsSlowingDown(oldSound))
                action = PlaySlowingDown;
            else
                action = PlayGears;

            PlayDelayed(action);
        }

        // Each call moves the pitch by the lerp factor set by the last clip request: 1 jumps
        // straight to the target, 0.1 closes 10% of the gap per step.
        audioSource.pitch = currentPitch = Mathf.Lerp(currentPitch, currentClip.GetPitchValue(), lerp);
        oldSound = sound;
    }

    /// <summary>
    /// Starts as a V_Max sound with ids of -1, so the first IsSlowingDown comparison has a previous
    /// sound.
    /// </summary>
    private Motor.Sound oldSound = new Motor.Sound(Motor.Sound.Type.V_Max, -1, -1);

    private float lerp;

    private void Play(Clip clip) => Play(clip, 1f, 1f);

    /// <summary>
    /// Requesting the current clip only updates lerp and volume; a different clip restarts its
    /// pitch strategy.
    /// </summary>
    private void Play(Clip clip, float lerp, float volume)
    {
        this.lerp = lerp;
        audioSource.volume = volume;

        if (clip == currentClip)
            return;

        currentClip = clip;
        clip.Begin();
    }

    private void PlayGears() => Play(gears);

    /// <summary>
    /// The same gears clip, but quieter and with slower pitch easing.
    /// </summary>
    private void PlaySlowingDown() => Play(gears, 0.1f, 0.8f);

    #region Helping

    private Action lastAction;

    private int delay;

    /// <summary>
    /// A different action takes over only on the sixth request in a row (delay passes 5), and a
    /// request matching the current action resets the count. Until the switch, the current action
    /// keeps playing.
    /// </summary>
    void PlayDelayed(Action action)
    {
        if (lastAction != action)
        {
            if (++delay > 5)
            {
                delay = 0;
                lastAction = action;
            }
        }
        else
        {
            delay = 0;
        }

        lastAction();
    }

    public void Stop() => audioSource.Stop();

    private class Clip
    {
        private readonly IPitch pitch;

        public Clip(IPitch pitch) => this.pitch = pitch;

        public void Begin() => pitch.OnBegin();

        public float GetPitchValue() => pitch.GetPitchValue();
    }


    private interface IPitch
    {
        void OnBegin();

        float GetPitchValue();
    }

    /// <summary>
    /// Pitch runs from Pitch.x to Pitch.y over duration seconds of unscaled fixed time. Once past
    /// the duration, the timer resets and OnEnd fires.
    /// </summary>
    private abstract class TimeBasedPitch : IPitch
    {
        private readonly float duration;

        protected TimeBasedPitch(float duration) => this.duration = duration;

        public float GetPitchValue()
        {
            UpdateTime();

            return Mathf.Lerp(Pitch.x, Pitch.y, passedTime / duration);
        }

        protected void UpdateTime()
        {
            if (passedTime > duration)
            {
                passedTime = 0;
                OnEnd();
            }

            passedTime += Time.fixedUnscaledDeltaTime;
        }

        protected void SetProgress(float progress) => passedTime = duration * progress;

        protected abstract Vector2 Pitch { get; }

        private float passedTime;

        public abstract void OnBegin();

        protected abstract void OnEnd();
    }

    private class SimplePitch : TimeBasedPitch
    {
        private readonly ClipEndCondition endCondition;
        private readonly Vector2 pitch;

        public SimplePitch(Vector2 pitch, float duration, ClipEndCondition endCondition) : base(duration)
        {
            this.pitch = pitch;
            this.endCondition = endCondition;
        }

        protected override Vector2 Pitch => pitch;

        /// <summary>
        /// Starts partway through so there is no jump, e.g. with x 1.2 and y 0.8 a current pitch of
        /// 1.0 starts at progress 0.5.
        /// </summary>
        public override void OnBegin() => SetProgress((pitch.x - _this.audioSource.pitch) / (pitch.x - pitch.y));

        protected override void OnEnd() => endCondition.End();
    }

    private class MultiFramePitch : TimeBasedPitch
    {
        private readonly Vector2[] pitches;
        private readonly int length;

        public MultiFramePitch(Vector2[] pitches, float duration) : base(duration)
        {
            this.pitches = pitches;
            currentPitch = pitches[0];

            length = pitches.Length;
        }

        private Vector2 currentPitch;
        protected override Vector2 Pitch => currentPitch;

        private int id;
        public override void OnBegin() { }

        /// <summary>
        /// Advances to the next pitch pair, wrapping to the first after the last.
        /// </summary>
        protected override void OnEnd() => currentPitch = pitches[id = ++id % length];
    }

    private class GearPitch : IPitch
    {
        private readonly Vector2[] pitches;

        public GearPitch(Vector2[] pitches) => this.pitches = pitches;

        public void OnBegin() { }

        /// <summary>
        /// Picks the pitch pair for the sound's clipId and lerps it by the sound's progress.
        /// </summary>
        public float GetPitchValue()
        {
            Motor.Sound sound = _this.sound;

            Vector2 gear = pitches[sound.clipId];

            return Mathf.Lerp(gear.x, gear.y, sound.progress);
        }
    }

    private class ClipEndCondition
    {
        private readonly Clip nextClip;

        public ClipEndCondition(Clip nextClip) => this.nextClip = nextClip;

        /// <summary>
        /// Goes through the instance's Play(Clip), so the next clip's Begin runs.
        /// </summary>
        public void End() => _this.Play(nextClip);
    }

    #endregion
}
