/*
 * Gathers every non-barrier tile under the listed body parts once in Start, and shows or hides
 * them as a group for the tutorial.
 */
using System.Collections.Generic;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace BeastBreaker.Battle.Tutorial {
    public class TutorialBeastTileHighlightData : MonoBehaviour {
        [SerializeField] private GameObject[] bodyPartsToHide;
        private readonly List<Tile> tiles = new();

        /// <summary>
        /// The list is filled in Start, so ShowTiles or HideTiles called before Start affects no
        /// tiles.
        /// </summary>
        void Start() {
            foreach (var bodyPart in bodyPartsToHide) {
                foreach (var tile in bodyPart.GetComponentsInChildren<Tile>()) {
                    if (tile.data.type != TileType.Barrier) {
                        tiles.Add(tile);
                    }
                }
            }
        }

        public void ShowTiles() {
            foreach (var tile in tiles) {
                tile.Show();
            }
        }

        public void HideTiles() {
            foreach (var tile in tiles) {
                tile.Hide();
            }
        }
    }
}
