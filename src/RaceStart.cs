using System.Collections;
using UnityEngine;

/// <summary>
/// Starts the race in the game scene: loads the map scene, builds the car at its start point and
/// begins everything that drives it.
/// </summary>
public class RaceStart : MonoBehaviour
{
    public Controller controller;
    public CarTemplate template;
    public CarLight carLight;
    public CarAudio carAudio;
    public MiniMap miniMap;

    private IEnumerator Start()
    {
        Scene.LoadAdditive(Info.MapSceneId);
        // The map scene is built at the start of the next frame.
        yield return null;
        Scene.IsLoading = false;

        Car car = Library.car = template.car;
        new CarCreator(Info.carInfo, template);
        Transform startPoint = GameObject.Find("StartPoint").transform;
        car.Set(startPoint.position, startPoint.eulerAngles);

        car.Begin(Info.carInfo, template, carLight, carAudio);
        carAudio.Begin(Info.carInfo);
        controller.cameraController.Begin(car);
        MainMenu.Quality.SetCameraFarClipPlane(controller.cameraController.Camera);
        miniMap.Begin(car);
        controller.ghost.Play();
        controller.control.Begin(null, car);
        controller.Begin();
    }
}
