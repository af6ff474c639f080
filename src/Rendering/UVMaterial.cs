/*
 * Pushes a texture with its UV rotation, tiling and offset to this object's renderer through a
 * MaterialPropertyBlock, leaving the shared material unchanged. It recomputes on Awake, Reset and
 * inspector edits, including in edit mode.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Rendering
{
    [ExecuteAlways]
    public class UVMaterial : MonoBehaviour
    {
        public Texture2D texture;
        public bool uniformScale = true;
        
        [ShowIfBool(nameof(uniformScale))]
        public float scale = 1;
        [HideIfBool(nameof(uniformScale))]
        public Vector2 tiling = Vector2.one;
        [ShowIfBool(nameof(uniformScale))]
        public bool flipX;
        [ShowIfBool(nameof(uniformScale))]
        public bool flipY;
        [Range(-180, 180)]
        public float rotation;
        public Vector2 offset = Vector2.zero;

        private MaterialPropertyBlock _matBlock;

        public MaterialPropertyBlock matBlock
        {
            get
            {
                if (_matBlock == null) _matBlock = new MaterialPropertyBlock();

                return _matBlock;
            }
        }

        void Awake()
        {
            UpdateMaterial();
        }

        void Reset()
        {
            UpdateMaterial();
        }

        void OnValidate()
        {
            UpdateMaterial();
        }

        /// <summary>
        /// Keeps scale, flips and tiling in step in whichever direction uniformScale picks; for
        /// example, scale 0.25 with flipY gives tiling (0.75, -0.75).
        /// </summary>
        protected void UpdateMath()
        {
            if (uniformScale)
            {
                tiling = new Vector2((1 - scale) * (flipX ? -1 : 1), (1 - scale) * (flipY ? -1 : 1));
            }
            else
            {
                scale = 1 - Mathf.Abs(tiling.x);
                flipX = tiling.x < 0;
                flipY = tiling.y < 0;
            }
        }

        protected virtual void UpdateMaterial()
        {
            UpdateMath();
            
            Renderer rend = GetComponent<Renderer>();
            // Without a Renderer the values are still synced, but nothing is sent.
            if (rend == null)
            {
                return;
            }
            
            // A null texture leaves any earlier Sprite texture in the block.
            if (texture != null)
            {
                matBlock.SetTexture("Sprite", texture);
            }
            matBlock.SetFloat("SpriteRotation", rotation);
            matBlock.SetVector("SpriteTiling", tiling);
            matBlock.SetVector("SpriteOffset", offset);

            rend.SetPropertyBlock(matBlock);
        }
    }
}
