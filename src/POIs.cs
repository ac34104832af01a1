/// <summary>
/// Holds the array of POI entries deserialized from a layer's JSON file.
/// </summary>
public class POIs
{
    public POI[] list;
}
