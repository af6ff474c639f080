/*
 * Gives a mesh a four-corner colour gradient and animates it. RebuildColors blends the corner
 * colours by each vertex's position within the mesh's XY bounds and hands the result to the
 * renderer as an additional vertex stream; in edit mode it also writes the colours into the shared
 * mesh. Flash snaps all corners to one colour and eases back, while StartBlink toggles a tinted
 * state until StopBlink. The start* fields hold the resting colours both effects return to, and
 * flashId and blinkId cancel superseded coroutines.
 */
using System.Collections;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Rendering
{
    [ExecuteAlways]
    [RequireComponent(typeof(MeshFilter))]
    public class ColorMesh : VoSerializeMesh
    {
        [Header("Color")]
        public Color tlColor = Color.white;
        public Color trColor = Color.white;
        public Color blColor = Color.white;
        public Color brColor = Color.white;

        /// <summary>
        /// Checked after each yield; bumping one ends the matching running coroutine.
        /// </summary>
        private int blinkId;
        private int flashId;
        private bool flashing;
        private bool blinking;

        /// <summary>
        /// Captured only when no flash or blink is active, so an overlapping effect returns to the
        /// real resting colours rather than a mid-animation one.
        /// </summary>
        private Color startTL;
        private Color startTR;
        private Color startBL;
        private Color startBR;

        public override void Awake()
        {
            base.Awake();
            meshFilter = GetComponent<MeshFilter>();
        }

        void OnDisable()
        {
            // Disabling stops the flash coroutine, so a running flash settles on the resting
            // colours here.
            if (flashing)
            {
                flashing = false;
                tlColor = startTL;
                trColor = startTR;
                blColor = startBL;
                brColor = startBR;
                RebuildColors();
            }
            StopBlink();
        }

        [ContextMenu("Refresh Meshes")]
        public void RefreshMesh()
        {
            if (meshFilter == null)
            {
                meshFilter = GetComponent<MeshFilter>();
            }

            Mesh originalMesh = meshFilter.sharedMesh;
            Mesh newMesh = new Mesh();
            newMesh.vertices = originalMesh.vertices;
            newMesh.triangles = originalMesh.triangles;
            newMesh.normals = originalMesh.normals;
            newMesh.uv = originalMesh.uv;

            meshFilter.sharedMesh = newMesh;
            
            RebuildColors();

            SaveMesh();
        }
        
        /// <summary>
        /// Editor only; fills in missing component references after inspector edits.
        /// </summary>
        void OnValidate()
        {
            if (Application.isPlaying) return;

            if (meshFilter == null)
            {
                meshFilter = GetComponent<MeshFilter>();
            }

            if (meshRenderer == null)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }
        }

        public override void RebuildColors()
        {
            base.RebuildColors();
            Mesh streamMesh = new Mesh();
            streamMesh.vertices = mesh.vertices;
            
            // Bounds span X and Y only; z plays no part in the gradient.
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 point in streamMesh.vertices)
            {
                min.x = Mathf.Min(min.x, point.x);
                min.y = Mathf.Min(min.y, point.y);

                max.x = Mathf.Max(max.x, point.x);
                max.y = Mathf.Max(max.y, point.y);
            }

            int vCount = streamMesh.vertices.Length;
            Color[] colors = new Color[vCount];
            for (int i = 0; i < vCount; i++)
            {
                // delerp.x blends left to right and delerp.y bottom to top. For example, a vertex
                // at (0.5, 1) gets the colour halfway between tlColor and trColor.
                Vector3 delerp = ((Vector3)min).Delerp(max, streamMesh.vertices[i]);
                Color topColor = Color.Lerp(tlColor, trColor, delerp.x);
                Color bottomColor = Color.Lerp(blColor, brColor, delerp.x);
                colors[i] = Color.Lerp(bottomColor, topColor, delerp.y);
            }

            streamMesh.colors = colors;
            // Passing true frees the CPU-side copy, so this stream mesh is not read back
            // afterwards.
            streamMesh.UploadMeshData(true);
            // Colours go into an additional stream, so the shared mesh is not changed at runtime.
            // The stream mesh of the previous rebuild is destroyed as it is replaced.
            if (meshRenderer.additionalVertexStreams != null)
                DestroyImmediate(meshRenderer.additionalVertexStreams);
            meshRenderer.additionalVertexStreams = streamMesh;
            
            // Edit mode also bakes the colours into the shared mesh and saves it, so they persist
            // without the runtime stream.
            if (!Application.isPlaying)
            {
                meshFilter.sharedMesh.colors = colors;
                SaveMesh();
            }
        }

        public void Flash(Color flashColor, float fadeTime, Color? endColor = null)
        {
            // Zero fadeTime is ignored, and so is an inactive object, because coroutines cannot be
            // started on one.
            if (fadeTime == 0)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            
            StartCoroutine(FlashCo(flashColor, fadeTime, endColor));
        }

        private IEnumerator FlashCo(Color flashColor, float fadeTime, Color? endColor = null)
        {
            // An explicit endColor becomes the new resting colour for all four corners.
            if (endColor.HasValue)
            {
                startTL = endColor.Value;
                startTR = endColor.Value;
                startBL = endColor.Value;
                startBR = endColor.Value;
            }
            else if (!flashing && !blinking)
            {
                startTL = tlColor;
                startTR = trColor;
                startBL = blColor;
                startBR = brColor;
            }
            
            flashing = true;
            flashId++;
            int id = flashId;
            
            tlColor = flashColor;
            trColor = flashColor;
            blColor = flashColor;
            brColor = flashColor;
            RebuildColors();
            // Holds the full flash colour for one frame before the fade starts.
            yield return null;

            if (id != flashId)
            {
                yield break;
            }
            
            float t = 0;
            // t / fadeTime is clamped to 0..1 before easing; for example, fadeTime 0.2 and t 0.1
            // give 0.5.
            while (t < fadeTime)
            {
                t += World.deltaTime;
                float smoothT = VoHelp.SmoothOut(Mathf.Clamp01(t / fadeTime));
                tlColor = Color.Lerp(flashColor, startTL, smoothT);
                trColor = Color.Lerp(flashColor, startTR, smoothT);
                blColor = Color.Lerp(flashColor, startBL, smoothT);
                brColor = Color.Lerp(flashColor, startBR, smoothT);
                RebuildColors();
                yield return null;

                if (id != flashId)
                {
                    yield break;
                }
            }

            // Reached only by a flash that was not cancelled; a cancelled one leaves flashing true
            // for the newer flash.
            flashing = false;
        }

        public void StartBlink(Color blinkColor)
        {
            StartCoroutine(BlinkCo(blinkColor));
        }

        private IEnumerator BlinkCo(Color blinkColor)
        {
            if (!blinking && !flashing)
            {
                startTL = tlColor;
                startTR = trColor;
                startBL = blColor;
                startBR = brColor;
            }
            
            blinking = true;
            blinkId++;
            int id = blinkId;

            // Alternates between a 25% tint toward blinkColor and the resting colours, 0.75
            // seconds per phase, until blinkId changes.
            bool blinkOn = false;
            do
            {
                blinkOn = !blinkOn;
                tlColor = blinkOn ? Color.Lerp(startTL, blinkColor, 0.25f) : startTL;
                trColor = blinkOn ? Color.Lerp(startTR, blinkColor, 0.25f) : startTR;
                blColor = blinkOn ? Color.Lerp(startBL, blinkColor, 0.25f) : startBL;
                brColor = blinkOn ? Color.Lerp(startBR, blinkColor, 0.25f) : startBR;
                RebuildColors();
                yield return new WaitForSeconds(blinkOn ? 0.75f : 0.75f);
            }
            while (id == blinkId);
        }

        /// <summary>
        /// Bumping blinkId ends BlinkCo after its current wait. Resting colours are restored now
        /// unless a flash is running, since that flash restores them itself.
        /// </summary>
        public void StopBlink()
        {
            if (!blinking)
            {
                return;
            }
            
            blinkId++;
            
            blinking = false;

            if (!flashing)
            {
                tlColor = startTL;
                trColor = startTR;
                blColor = startBL;
                brColor = startBR;
                RebuildColors();
            }
        }
    }
}
