/*
 * UI row of a score table with place, time and name texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableRowScore : MonoBehaviour
{
    public Text place;
    public Text time;
    public Text name;

    /// <summary>
    /// Looked up with GetComponent on each access.
    /// </summary>
    public Image Background => GetComponent<Image>();
}
