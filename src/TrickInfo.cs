using System;
using Beldera.JSONBase;

/// <summary>
/// A trick the runner performs for a gesture code: owned count (userData), price, and whether it is
/// free (defaultAllowed). similarTo is the id of the trick this one is an alias of, -1 for an
/// original.
/// </summary>
[Serializable]
public class TrickInfo : Storable, IComparable<TrickInfo>
{
    public string name;
    public int gesture;
    public string stateName;
    public int similarTo = -1;
    public int userData;
    public bool defaultAllowed;
    public int price;

    public int CompareTo(TrickInfo other)
    {
        return id.CompareTo(other.id);
    }
}
