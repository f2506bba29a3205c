/*
 * Holds the parts of a car model and two visual actions on them. SwitchToTemporaryMaterials swaps
 * every shared material on the listed renderers for the temporary material of the same name.
 * PaintTemporaryMaterials colors only the first renderer, through a Paintwork. The nested Light
 * class reparents a light transform and swings it open and back from a coroutine hosted on
 * Library.ui, by a number of degrees read from its name.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CarModel : MonoBehaviour
{
    public GameObject gameObject;
    public BoxCollider collider;
    public Transform[] wheels = new Transform[4];
    public Renderer[] renderers;
    public Material[] temporaryMaterials;
    public Transform body;
    public Light light;

    [System.Serializable]
    public class Light
    {
        public Transform transform;
        public int degree;

        public Light(Transform transform)
        {
            this.transform = transform;
            var text = transform.name;
            // Takes the last two characters of the name as the angle, so a name ending in 35 gives
            // 35. A shorter or non-numeric ending throws.
            degree = int.Parse(text.Substring(text.Length - 2));
        }

        public void Create(Transform models)
        {
            if (!transform) {
                return;
            }

            transform.SetParent(models);

            Library.ui.StartCoroutine(Open());
        }

        IEnumerator Open()
        {
            var start = Quaternion.Euler(-90, 0, 0);
            var end = Quaternion.Euler(-90 - degree, 0, 0);

            yield return new WaitForSeconds(0.5f);
            yield return MoveLights(start, end);

            yield return new WaitForSeconds(0.5f);
            yield return MoveLights(end, start);
        }

        private IEnumerator MoveLights(Quaternion start, Quaternion end)
        {
            var wait = new WaitForEndOfFrame();
            var time = 0.0f;

            while (time < 1.0f) {
                yield return wait;

                // At this rate each swing takes about 0.9 seconds (1 / Engine.timeMultiplier). Lerp
                // clamps time past 1, so the last frame lands exactly on the end rotation.
                time += Time.deltaTime * Engine.timeMultiplier;
                transform.localRotation = Quaternion.Lerp(start, end, time);
            }
        }
    }

    public void SwitchToTemporaryMaterials()
    {
        // ToDictionary throws if two temporary materials share a name. The lookup throws for any
        // renderer material with no match.
        var dictionary = temporaryMaterials.ToDictionary(m => m.name);
        CollectionUtils.ForEach(renderers, delegate(Renderer renderer) {
            var materials = renderer.sharedMaterials;
            renderer.sharedMaterials = materials
                .Select(o => dictionary[o.name])
                .ToArray();
        });
    }

    public void PaintTemporaryMaterials(Paintwork paintwork, ColorPack colorPack)
    {
        paintwork.SetTemporary(renderers[0], colorPack);
    }
}
