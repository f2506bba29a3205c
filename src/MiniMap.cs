/*
 * Minimap camera that, after Begin, is placed each frame at world height 10 over the centre of the
 * car body's bounds, looking straight down and turned with the car's yaw.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour {
    public Transform camera;
    private Car car;
    private Renderer target;

    public void Begin(Car car) {
        target = car.Body;
        this.car = car;
        enabled = true;
    }

    private void Update() {
        Vector3 position = target.bounds.center;
        position.y = 10;

        camera.position = position;
        camera.rotation = Quaternion.Euler(90, car.transform.eulerAngles.y, 0);
    }
}
