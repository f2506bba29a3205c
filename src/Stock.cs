/*
 * Scene component holding the car and map catalogs, registered as Library.stock.
 */
using UnityEngine;

public class Stock : MonoBehaviour
{
    public CarInfo[] cars;
    public MapInfo[] maps;

    public MapInfo SelectedMap => maps[Info.map];

    void Awake() => Library.stock = this;
}
