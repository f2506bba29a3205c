/*
 * Tracks store purchases: skin product ids and an unlock-all flag. They are loaded from the
 * OwnedSkins cell on construction and written back after every change. A skin counts as purchased
 * when its Name equals a stored product id.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchasedSkins : IConvertibleToText, IWritableData
{
    public bool unlockAll;
    readonly HashSet<string> values = new HashSet<string>();

    public PurchasedSkins()
    {
        Storage.Get(StringCell.OwnedSkins, this);
    }

    public bool IsPurchased(Skin skin) => values.Contains(skin.Name);
    public void Add(UnityEngine.Purchasing.Product product)
    {
        values.Add(product.definition.id);
        Save();
    }
    void Save() => Storage.Set(StringCell.OwnedSkins, this);

    public void UnlockAll()
    {
        unlockAll = true;
        Save();
    }

    public void LoadFromText(Parser parser)
    {
        // The flag comes first, then one id per word until the end, in the order ToText writes
        // them; the HashSet drops repeated ids.
        unlockAll = parser.Bool;

        while (!parser.IsEnd)
            values.Add(parser.GetWord());
    }

    public void ToText(DataWriter writer)
    {
        writer.Write(unlockAll);

        foreach (string value in values)
            writer.Write(value);
    }
}
