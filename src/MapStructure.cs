/*
 * Holds one island's hex grid, sized Width by Height, and its city descriptions keyed by ID in
 * insertion order. Cities are added once; hexes are stored and read by x, y position.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class MapStructure
{
    public int IslandID;
    public int Height;
    public int Width;

    private HexInfo[,] MapMatrix;
    private IndexedDictionary CityDictionary = new IndexedDictionary();

    public MapStructure(int w, int h)
    {
        MapMatrix = new HexInfo[w, h];
        this.Width = w;
        this.Height = h;
    }

    /// <summary>
    /// A second AddCity with an existing ID is ignored, so the first CityInfo stays.
    /// </summary>
    public void AddCity(int id, CityInfo city)
    {
        if (!CityDictionary.ContainsKey(id))
        {
            CityDictionary.Add(id, city);
        }
    }

    public CityInfo GetCity(int ID)
    {
        if (CityDictionary.ContainsKey(ID))
        {
            return (CityInfo)CityDictionary[ID];
        }
        return null;
    }

    public CityInfo GetCityWithIndex(int Index)
    {
        object city = CityDictionary.ElementAtIndex(Index);
        if (city != null)
        {
            return (CityInfo)city;
        }
        return null;
    }

    public int GetCityCount()
    {
        return CityDictionary.Count;
    }

    /// <summary>
    /// x must lie in 0..Width-1 and y in 0..Height-1, because the array was created as [w, h];
    /// otherwise the array access throws IndexOutOfRangeException.
    /// </summary>
    public void AddHex(int x, int y, HexInfo hex)
    {
        MapMatrix[x, y] = hex;
    }

    public HexInfo GetHex(int x, int y)
    {
        return MapMatrix[x, y];
    }
}
