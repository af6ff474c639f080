using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    // The gameplay description of one beast tile, on the same object as its Tile and Entity.
    public class TileData : MonoBehaviour
    {
        public TileType type;
        // Set by Beast.Setup for every tile in the beast's vitals list.
        public bool isVital;
        public int baseHealth = 1;
        // A shot meeting one of this tile's sides at under 30 degrees grinds along it.
        public bool isGrindable;

        public Entity entity => GetComponent<Entity>();
        public Tile tile => GetComponent<Tile>();
    }
}
