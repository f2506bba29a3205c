/*
 * Wraps GetComponent in a try pattern that reports whether a component was found.
 */
using UnityEngine;

public static class ComponentUtils {
    public static bool TryGetComponent<T>(this Component component, out T result) {
        result = component.GetComponent<T>();
        return result != null;
    }
}
