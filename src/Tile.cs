/*
 * A clickable UI tile. Its enabled state is the image's raycastTarget flag, and it is dimmed to
 * half alpha when disabled. Its name, which UIEffect uses to find hover sprites, is cached from
 * the sprite name or set by UpdateSize. ChangeImage clears the cached name so the next GetName
 * reads the new sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    [Header("Requirement")]
    public Image image;

    string name;

    /// <summary>
    /// Looked up on every access rather than cached.
    /// </summary>
    public Text Text => GetComponentInChildren<Text>();
    public bool Enabled => image.raycastTarget;

    public void Disable()
    {
        image.raycastTarget = false;
        image.color = image.color.SetAlfa(0.5f);
    }

    public void Enable()
    {
        image.raycastTarget = true;
        image.color = image.color.SetAlfa(1f);
    }

    public void ChangeState(bool enable)
    {
        if (enable) Enable();
        else Disable();
    }

    public int GetIndex(Tile[] tiles) => Array.IndexOf(tiles, this);

    public void OnPointerEnter() => UIEffect.effect.OnPointerEnter(this);
    public void OnPointerExit() => UIEffect.effect.OnPointerExit(this);

    /// <summary>
    /// With no cached name and no sprite, an empty string is returned and nothing is cached, so a
    /// sprite set later is still picked up.
    /// </summary>
    public string GetName()
    {
        if (name == null)
       
            if (image.sprite)
                name = image.sprite.name;
            else
                return "";

        return name;
    }

    public void SetColor(Color color)
    {
        image.color = color.image;
        Text.color = color.text;
    }

    public void ChangeImage(Sprite sprite)
    {
        name = null;
        SetImage(sprite);
    }

    /// <summary>
    /// SetImage keeps the cached name, so UIEffect's hover swaps do not change the key it looks up.
    /// </summary>
    public void SetImage(Sprite sprite) => image.sprite = sprite;

    public void UpdateSize(Vector2 size, string name, Sprite sprite)
    {
        this.name = name;
        SetImage(sprite);
        GetComponent<RectTransform>().sizeDelta = size;
    }

    public void PlayClick() => Library.sound.PlayClick();

    /// <summary>
    /// A snapshot of a tile's image and text colors, used by UIEffect to select and restore tiles.
    /// </summary>
    [Serializable]
    public class Color
    {
        public UnityEngine.Color image;
        public UnityEngine.Color text;

        public Color(Tile tile)
        {
            image = tile.image.color;
            text = tile.Text.color;
        }
    }
}
