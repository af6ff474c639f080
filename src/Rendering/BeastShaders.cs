/*
 * Drives per-tile shader data for a beast's tiles. Barrier tiles get rotation, tiling, offset,
 * tint and effect angle through a MaterialPropertyBlock on the inner tile renderer. Scale tiles
 * get element-specific values packed into the vertex colour and extra UV channels of the inner
 * MeshGenerator. In edit mode everything reapplies each Update; in play the component starts
 * disabled, is enabled by the fight-start event, and keeps reapplying while the beast is not idle.
 * Flash and Glow animate the add colour and alpha on the same block, and animId cancels older
 * animations.
 */
using System.Collections;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Serialization;
using Galnefen;

namespace BeastBreaker.Rendering
{
    [DisallowMultipleComponent]
    [ExecuteAlways]
    public class BeastShaders : MonoBehaviour
    {
        /// <summary>
        /// World point whose screen or local position is packed into the scale vertex colour; when
        /// null the centre stays at (500, 500).
        /// </summary>
        [Header("Scale Properties")]
        public Transform effectCenter;

        /// <summary>
        /// Used by Shard, Mirror and Forge; written to the blue and alpha channels of the vertex
        /// colour.
        /// </summary>
        [Header("Shard Scales")]
        public float glassAngle;
        public float glassOffset;

        /// <summary>
        /// Growth only; written to the blue channel of the vertex colour.
        /// </summary>
        [Header("Growth Scales")]
        public float thornAngle;

        /// <summary>
        /// Forge only; ApplyScaleShaders packs these into UV3, UV4 and UV5.
        /// </summary>
        [Header("Forge Scales")]
        public float rustSize = 1;
        public float rivetsSize = 7.39f;
        public float rivetsOffset = -0.44f;
        public float rustAngle;
        public Vector2 rustOffset;
        
        /// <summary>
        /// uniformScale picks the source of truth: when true, scale and flips drive tiling, and
        /// when false, tiling drives scale and flips.
        /// </summary>
        [Header("Barriers")]
        public bool uniformScale = true;
        [HideIfBool(nameof(uniformScale))]
        public Vector2 tiling = Vector2.one;
        [Range(0, 1)]
        public float scale = 1;
        [ShowIfBool(nameof(uniformScale))]
        public bool flipX;
        [ShowIfBool(nameof(uniformScale))]
        public bool flipY;
        [Range(-1, 1)]
        public float offsetX;
        [Range(-1, 1)]
        public float offsetY;
        [Range(-180, 180)]
        public float rotation;
        
        /// <summary>
        /// Shader property IDs are resolved once per type, so per-frame writes avoid string
        /// lookups.
        /// </summary>
        private static readonly int Tint = Shader.PropertyToID("_Color");
        private static readonly int AddColor = Shader.PropertyToID("_AddColor");
        private static readonly int Alpha = Shader.PropertyToID("Alpha");
        private static readonly int Acid = Shader.PropertyToID("Acid");
        private static readonly int Poison = Shader.PropertyToID("Poison");
        private static readonly int GlassAngle = Shader.PropertyToID("_GlassAngle");
        private static readonly int GlassOffset = Shader.PropertyToID("_GlassOffset");
        private static readonly int ThornAngle = Shader.PropertyToID("_ThornAngle");
        private static readonly int RustSize = Shader.PropertyToID("_RustSize");
        private static readonly int RustAngle = Shader.PropertyToID("_RustAngle");
        private static readonly int RustOffset = Shader.PropertyToID("_RustOffset");
        private static readonly int RivetScale = Shader.PropertyToID("_RivetScale");
        private static readonly int RivetOffset = Shader.PropertyToID("_RivetOffset");
        private static readonly int EffectAngle = Shader.PropertyToID("_EffectAngle");
        private static readonly int EffectCenter = Shader.PropertyToID("_EffectCenter");
        private static readonly int EffectScreenCenter = Shader.PropertyToID("_EffectScreenCenter");
        
        private static readonly int Rotation = Shader.PropertyToID("_Rotation");
        private static readonly int Tiling = Shader.PropertyToID("_Tiling");
        private static readonly int Offset = Shader.PropertyToID("_Offset");
        
        private MaterialPropertyBlock _matBlock;

        /// <summary>
        /// Created on first use and reused. Barrier settings, flashes and glows all write into this
        /// one block, so a flash on a barrier tile keeps its tiling and tint.
        /// </summary>
        public MaterialPropertyBlock matBlock
        {
            get
            {
                if (_matBlock == null) _matBlock = new MaterialPropertyBlock();

                return _matBlock;
            }
        }
        
        private Renderer _innerRenderer;

        /// <summary>
        /// Found through the Tile's innerTile on first access. When there is no Tile or inner tile
        /// it stays null, and every later access retries the lookup.
        /// </summary>
        public Renderer innerRenderer
        {
            get
            {
                if (_innerRenderer == null)
                {
                    Tile tile = GetComponent<Tile>();
                    if (tile != null)
                    {
                        MeshGenerator innerTile = tile.innerTile;
                        if (innerTile != null)
                        {
                            _innerRenderer = innerTile.GetComponent<MeshRenderer>();
                        }
                    }
                }
                return _innerRenderer;
            }
        }
        
        private MeshGenerator _innerGenerator;

        /// <summary>
        /// Same lazy lookup as innerRenderer, but returns the inner tile's MeshGenerator itself.
        /// </summary>
        public MeshGenerator innerGenerator
        {
            get
            {
                if (_innerGenerator == null)
                {
                    Tile tile = GetComponent<Tile>();
                    if (tile != null)
                    {
                        _innerGenerator = tile.innerTile;
                    }
                }
                return _innerGenerator;
            }
        }

        private BeastTileAppearance _tileAppearance;

        private BeastTileAppearance tileAppearance
        {
            get
            {
                if (_tileAppearance == null)
                {
                    _tileAppearance = GetComponent<BeastTileAppearance>();
                }
                return _tileAppearance;
            }
        }

        /// <summary>
        /// In edit mode the beast comes from the hierarchy. In play the component disables itself,
        /// so Update and OnEnable do nothing until OnFightStart supplies the beast.
        /// </summary>
        void Start()
        {
            if (!Application.isPlaying)
            {
                beast = GetComponentInParent<Beast>();
            }
            else
            {
                FightManager.I.onFightStart += OnFightStart;
                enabled = false;
            }
        }

        /// <summary>
        /// Only play mode subscribed to the fight-start event, so only play mode unsubscribes; the
        /// null check skips the case where the manager instance is already gone.
        /// </summary>
        void OnDestroy()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (FightManager.I != null)
            {
                FightManager.I.onFightStart -= OnFightStart;
            }
        }

        /// <summary>
        /// In play this runs when OnFightStart sets enabled, so shaders are applied once even if
        /// the beast is idle.
        /// </summary>
        private void OnEnable()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            ApplyShaders();
        }

        /// <summary>
        /// Edit mode reapplies every frame so inspector edits show at once; in play the reapplying
        /// pauses while the beast is idle.
        /// </summary>
        void Update()
        {
            if (!Application.isPlaying || beast.state != Beast.State.Idle)
            {
                ApplyShaders();
            }
        }
        
        private Beast beast;

        /// <summary>
        /// Marked async to match the event's Task signature; with no await it completes
        /// synchronously.
        /// </summary>
        private async Task OnFightStart()
        {
            beast = FightManager.I.beast;
            enabled = true;
        }

        /// <summary>
        /// Bumped by each GlowCo; an older coroutine sees a different value after its yield and
        /// exits.
        /// </summary>
        private int animId;
        
        private TileData tileData;

        private void ApplyShaders()
        {
            // In edit mode nothing is applied until an inner renderer exists.
            if (!Application.isPlaying && innerRenderer == null)
            {
                return;
            }

            // Cached after the first successful lookup. Without TileData nothing is applied, and
            // tile types other than Barrier and Scale are left unchanged.
            if (tileData == null && !TryGetComponent(out tileData))
            {
                return;
            }
            
            if (tileData.type == TileType.Barrier)
            {
                ApplyBarrierShaders();
            }
            else if (tileData.type == TileType.Scale)
            {
                ApplyScaleShaders();
            }
        }

        private void ApplyBarrierShaders()
        {
            // Example: scale 0.25 with flipX gives tiling (-0.75, 0.75). In reverse, tiling.x
            // -0.75 gives scale 0.25 and flipX true; scale is read only from tiling.x.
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
            
            matBlock.SetFloat(Rotation, rotation);
            matBlock.SetVector(Tiling, tiling);
            matBlock.SetVector(Offset, new Vector2(offsetX, offsetY));

            // Tint is set only when appearance data exists; otherwise the reused block keeps
            // whatever tint it held before.
            if (tileAppearance != null && tileAppearance.appearanceData != null)
            {
                matBlock.SetColor(Tint, tileAppearance.appearanceData.barrierTint);
            }

            // The tile's own z rotation in degrees, so the shader can orient the effect.
            matBlock.SetFloat(EffectAngle, transform.rotation.eulerAngles.z);
            
            innerRenderer.SetPropertyBlock(matBlock);
        }

        private void ApplyScaleShaders()
        {
            // Without a beast the element is unknown, so the generator is left untouched.
            if (beast == null)
            {
                return;
            }
            
            BeastElementType elementType = beast.identity.element.type;

            Color color = new Color();
            Vector2 uv3 = new Vector2();
            Vector2 uv4 = new Vector2();
            Vector2 uv5 = new Vector2();
            // Fallback centre, used when effectCenter is missing, or for Shard and Mirror when
            // there is no WorldCamera.
            Vector2 center = Vector2.one * 500;
            bool useUv3 = false;
            bool useUv4 = false;
            bool useUv5 = false;
            
            // Shard and Mirror use a screen-space centre, while Growth and Forge use a centre
            // local to the inner renderer. Any other element leaves the colour zeroed and all UV
            // flags off, but still refreshes the generator.
            switch (elementType)
            {
                case BeastElementType.Shard:
                case BeastElementType.Mirror:
                    if (effectCenter != null && WorldCamera.I != null)
                    {
                        center = WorldCamera.I.GetScreenPos(effectCenter.position);
                    }
                    color[0] = center.x;
                    color[1] = center.y;
                    color[2] = glassAngle;
                    color[3] = glassOffset;
                    // UV3.x carries the tile's z rotation for the glass effect.
                    uv3[0] = transform.rotation.eulerAngles.z;
                    useUv3 = true;
                    break;
                case BeastElementType.Growth:
                    if (effectCenter != null)
                    {
                        center = innerRenderer.transform.InverseTransformPoint(effectCenter.position);
                    }
                    color[0] = center.x;
                    color[1] = center.y;
                    color[2] = thornAngle;
                    break;
                case BeastElementType.Forge:
                    if (effectCenter != null)
                    {
                        center = innerRenderer.transform.InverseTransformPoint(effectCenter.position);
                    }
                    color[0] = center.x;
                    color[1] = center.y;
                    // Forge reuses the glass angle and offset in the blue and alpha channels
                    // alongside its rust and rivet data.
                    color[2] = glassAngle;
                    color[3] = glassOffset;
                    uv3[0] = rustSize;
                    uv3[1] = rustAngle;
                    uv4[0] = rivetsSize;
                    uv4[1] = rivetsOffset;
                    uv5[0] = rustOffset.x;
                    uv5[1] = rustOffset.y;
                    useUv3 = true;
                    useUv4 = true;
                    useUv5 = true;
                    break;
            }
            
            // Every element reaches this point, so UV channels an element does not use are
            // switched off again. RefreshData rebuilds the inner mesh with these values.
            innerGenerator.colorVertexes = true;
            innerGenerator.color = color;
            innerGenerator.generateUv3 = useUv3;
            innerGenerator.uv3 = uv3;
            innerGenerator.generateUv4 = useUv4;
            innerGenerator.uv4 = uv4;
            innerGenerator.generateUv5 = useUv5;
            innerGenerator.uv5 = uv5;
            innerGenerator.RefreshData();
        }

        
        private void ApplyMaterialBlock()
        {
            innerRenderer.SetPropertyBlock(matBlock);
        }

        /// <summary>
        /// Removes every per-renderer override, including barrier tiling and tint, not just the
        /// flash colour.
        /// </summary>
        private void ClearMaterialBlock()
        {
            innerRenderer.SetPropertyBlock(null);
        }
        
        /// <summary>
        /// Sets the add colour at once, then fades alpha from startAlpha to endAlpha over fadeTime;
        /// by default it goes from full to none.
        /// </summary>
        public void Flash(Color flashColor, float fadeTime, float startAlpha = 1, float endAlpha = 0)
        {
            matBlock.SetColor(AddColor, flashColor);
            ApplyMaterialBlock();
            StartCoroutine(GlowCo(flashColor, fadeTime, startAlpha, endAlpha));
        }
        
        /// <summary>
        /// By default it fades in from 0 to 1. A zero duration jumps to endAlpha in a single frame.
        /// </summary>
        public void Glow(Color glowColor, float transitionDuration = 0, float startAlpha = 0, float endAlpha = 1)
        {
            StartCoroutine(GlowCo(glowColor, transitionDuration, startAlpha, endAlpha));
        }

        /// <summary>
        /// t grows by frame time; for example, duration 0.2 and t 0.1 give time 0.5, so alpha sits
        /// midway. The last pass always applies endAlpha, because the clamp pins time at 1 once t
        /// passes the duration. With duration 0, one pass runs with time 1 and the loop ends.
        /// </summary>
        private IEnumerator GlowCo(Color glowColor, float transitionDuration = 0, float startAlpha = 0, float endAlpha = 1)
        {
            animId++;
            int id = animId;

            float t = 0;
            
            while (t <= transitionDuration)
            {
                t += Time.deltaTime;
                float time = Mathf.Clamp01(transitionDuration == 0 ? 1 : t / transitionDuration);
                float alpha = Mathf.Lerp(startAlpha, endAlpha, time);
                matBlock.SetColor(AddColor, Color.Lerp(Color.clear, glowColor, alpha));
                matBlock.SetFloat(Alpha, alpha);
                ApplyMaterialBlock();
                yield return null;

                // A newer Flash or Glow has taken over, so this one stops without clearing and
                // leaves the block to it.
                if (id != animId)
                {
                    yield break;
                }
            }

            // Scale tiles drop the block entirely once faded out, since their look comes from
            // vertex data; a glow that ends visible keeps it. Barrier tiles keep the block because
            // it holds their tiling and tint. Using tileData here assumes ApplyShaders has already
            // cached it.
            if (tileData.type == TileType.Scale && endAlpha == 0)
            {
                ClearMaterialBlock();
            }
        }

        /// <summary>
        /// Scale tiles lose the whole block, while barrier tiles keep tiling and tint and only zero
        /// the add colour. animId is not changed, so a running glow writes again on its next frame.
        /// </summary>
        public void ClearFlash()
        {
            if (tileData.type == TileType.Scale)
            {
                ClearMaterialBlock();
            }
            else
            {
                matBlock.SetColor(AddColor, Color.clear);
                ApplyMaterialBlock();
            }
        }
    }
}
