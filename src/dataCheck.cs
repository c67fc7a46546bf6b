/// <summary>
/// A list of names read from JSON: the quests of each mode, or the trigon lines and placements.
/// </summary>
[System.Serializable]
public class dataCheck
{
    public string[] arNameOb;
}
