/*
 * Runs one race from Begin to FinishRace, with Library.controller as the shared handle for other
 * code. Begin starts the timer, and the ghost only outside free ride, before setting the phase to
 * Started. Update needs that phase before it runs the control and UI updates each frame. Pause
 * toggles between a zero time scale and Engine.timeScale, and DamageCar cuts engine power as
 * damage accumulates.
 */
using UnityEngine;
using static Info;

public class Controller : MonoBehaviour
{
    [Header("State")]
    public float carDamage;
    public bool pause;

    [Header("Requirement")]
    public AudioController audioController;
    public CameraController cameraController;
    public Control control;
    public Ghost ghost;
    public Timer timer;

    [Header("Race")]
    public RacePhase racePhase;

    public void Begin()
    {
        Library.controller = this;

        timer.Launch();

        if (!freeRide) {
            ghost.CreateModel();
            ghost.Record();
        }

        enabled = true;
        racePhase = RacePhase.Started;
    }

    private void Update()
    {
        if (racePhase != RacePhase.Started) {
            return;
        }

        control.RunUpdate();
        Library.ui.RunUpdate();
    }

    public void Pause()
    {
        pause = !pause;

        if (pause) {
            Library.ui.ShowMenu();
            SetTimeScale(0);
            audioController.Pause();
        } else {
            Library.ui.Return();
            SetTimeScale(Engine.timeScale);
            audioController.UnPause();
        }
    }


    private void SetTimeScale(float value)
    {
        Time.timeScale = value;
    }

    public void EndSummary(Exp exp)
    {
        Library.ui.ShowAccount(exp);
    }

    public void OnQuit()
    {
        // Undoes the zero time scale that a pause may have left.
        SetTimeScale(Engine.timeScale);
        Library.car.OnQuit();
    }

    public void DamageCar(float value)
    {
        carDamage += value;

        // Damage is capped at 1, so power falls linearly to no less than 0.7: damage 0.5 gives
        // 0.85.
        if (carDamage > 1) {
            carDamage = 1;
        }

        Library.car.SetPower(Mathf.Lerp(1.0f, 0.7f, carDamage));
        Library.ui.UpdateDamage(carDamage);
    }

    public void FinishRace()
    {
        // A second call returns here, so the stopping steps and result screens happen only once.
        if (racePhase == RacePhase.Finished) {
            return;
        }

        racePhase = RacePhase.Finished;

        timer.Stop();
        ghost.StopRecording();
        cameraController.Stop();
        Library.car.OnFinish();

        if (freeRide) {
            var exp = Exp.Get();
            Summary.AddPrimaryMedals();
            Summary.SaveRecord();

            Library.ui.ShowAccount(exp);
        } else {
            Library.ui.ShowSummary();
        }

        AdsController.OnCompleteLevel();
    }
}
