/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace UnityOnly {
    public class MapSceneCreator : MonoBehaviour {
    }
}
