// Stand-in for UnityEngine.Tilemaps. The scripts only import the namespace; the grid paths are Navigation4Tilemap's.
namespace UnityEngine.Tilemaps
{
    public class Tilemap : Behaviour { }
}
