/*
 * A single scene instance, reachable through the static effect, that swaps tile sprites on hover
 * and recolours selected tiles. Sprite pairs are keyed by the exit sprite's name, which is the
 * name a Tile caches; hovering switches to the enter sprite and leaving switches back. Only one
 * tile stays hovered, because entering a new one first restores the last. Pointer events are
 * ignored while mouse input is on and the cursor is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIEffect : MonoBehaviour
{
    [Header("Colors")]
    public Tile.Color selectionColor;

    [Header("Tiles")]
    public TileImage[] tileImagesArray;

    Tile.Color defaultColor;

    Dictionary<string, TileImage> tileImages;

    Tile lastTile;

    public static UIEffect effect;
    public static bool MouseInput { get; set; } = true;

    void Awake()
    {
        effect = this;
        tileImages = tileImagesArray.ToDictionary(image => image.exit.name);
        // The array is released once the dictionary is built; duplicate exit names make
        // ToDictionary throw.
        tileImagesArray = null;
    }

    public void RestoreColor(Tile tile) => tile.SetColor(defaultColor);

    public void Select(Tile tile)
    {
        // The colors of the first tile ever selected become the default that RestoreColor applies
        // afterwards.
        if (defaultColor == default)
            defaultColor = new Tile.Color(tile);

        tile.SetColor(selectionColor);
    }

    public void OnPointerEnter(Tile tile)
    {
        if (ShouldBeIgnored())
            return;

        if (GetTileImage(tile, out TileImage tileImage))
        {
            PointerExit();

            lastTile = tile;
            tile.SetImage(tileImage.enter);

            if (MouseInput)
                InputUI.EventController.SwitchImage(tile.image);
        }
    }

    public void OnPointerExit(Tile tile)
    {
        if (ShouldBeIgnored())
            return;

        if (GetTileImage(tile, out TileImage tileImage))
            tile.SetImage(tileImage.exit);
    }

    bool GetTileImage(Tile tile, out TileImage tileImage) => tileImages.TryGetValue(tile.GetName(), out tileImage);

    public void PointerExit()
    {
        if (!lastTile)
            return;

        OnPointerExit(lastTile);
        lastTile = null;
    }

    public void ChangeGridCellSize(GridLayoutGroup gridLayout, Tile[] tiles, Vector2 size)
    {
        gridLayout.cellSize = size;
        // Size sprites are looked up by a name such as "120x80" for a 120 by 80 cell; a missing
        // entry throws from the dictionary indexer in GetImage.
        Sprite sprite = GetImage($"{size.x}x{size.y}");
        tiles.ForEach(tile => tile.ChangeImage(sprite));
    }

    public bool ShouldBeIgnored() => MouseInput && !Cursor.visible;

    public Sprite GetImage(string name) => tileImages[name].exit;

    [Serializable]
    public class TileImage
    {
        public Sprite enter;
        public Sprite exit;
    }
}
