/*
 * Leaves a still copy of a tile's mesh where the tile was. SpawnAfterImage takes a pooled object,
 * and Show copies the tile's transform and mesh and restores the starting opacity. It stays
 * unchanged until StartFading, after which Update lowers the material's _Opacity to zero over
 * FADE_TIME seconds and despawns it.
 */
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles {
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class TileAfterImage : MonoBehaviour {
        private static readonly float FADE_TIME = 1.0f;

        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;

        private float initialOpacity;
        private float fadeTime;
        private bool isFading;

        void Awake() {
            this.meshFilter = this.GetComponent<MeshFilter>();
            this.meshRenderer = this.GetComponent<MeshRenderer>();

            // Reading .material gives this renderer its own material copy, so opacity changes
            // don't touch other after-images; OnDestroy destroys that copy.
            this.initialOpacity = this.meshRenderer.material.GetFloat("_Opacity");
            this.fadeTime = 0;
            this.isFading = false;
        }

        /// <summary>
        /// Opacity at 0.25 s is 75% of the starting value, and the object despawns once fadeTime
        /// passes one second.
        /// </summary>
        void Update() {
            if (this.isFading) {
                this.fadeTime = this.fadeTime + Time.deltaTime;

                if (this.fadeTime > FADE_TIME) {
                    FightManager.I.effects.tileAfterImagePrefabPool.Despawn(this.gameObject);
                }
                else {
                    this.meshRenderer.material.SetFloat("_Opacity", Mathf.Lerp(this.initialOpacity, 0, this.fadeTime / FADE_TIME));
                }
            }
        }

        void OnDestroy() {
            Destroy(this.meshRenderer.material);
        }

        public void Show(Tile tile) {
            this.transform.SetParent(null);
            this.transform.position = tile.innerTile.transform.position;
            this.transform.rotation = tile.innerTile.transform.rotation;
            // The object is unparented first, so the tile's world scale is applied directly as
            // local scale.
            this.transform.localScale = tile.innerTile.transform.lossyScale;

            this.meshRenderer.material.SetFloat("_Opacity", this.initialOpacity);

            // The tile's mesh data is copied into a new Mesh, so later changes to the tile's mesh
            // leave the after-image as it was.
            Mesh mesh = new Mesh();
            mesh.vertices = tile.innerTile.meshFilter.mesh.vertices;
            mesh.normals = tile.innerTile.meshFilter.mesh.normals;
            mesh.triangles = tile.innerTile.meshFilter.mesh.triangles;
            // The mesh made for the previous tile is destroyed as it is replaced.
            Destroy(this.meshFilter.mesh);
            this.meshFilter.mesh = mesh;

            this.fadeTime = 0;
            // A reused pooled after-image waits for StartFading again rather than continuing an
            // earlier fade.
            this.isFading = false;
        }

        public void StartFading() {
            this.fadeTime = 0;
            this.isFading = true;
        }

        public static void SpawnAfterImage(Tile tile) {
            FightManager.I.effects.tileAfterImagePrefabPool.Spawn<TileAfterImage>().Show(tile);
        }

        /// <summary>
        /// Starts a fresh fade on each after-image that the pool's GetAll returns.
        /// </summary>
        public static void FadeAllAfterImages() {
            foreach (var tileAfterImage in FightManager.I.effects.tileAfterImagePrefabPool.GetAll<TileAfterImage>()) {
                tileAfterImage.StartFading();
            }
        }
    }
}
