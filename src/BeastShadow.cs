/*
 * Renders a shadow camera into a screen-sized render texture and shows it on a mesh scaled to
 * cover the main camera's view. The texture is allocated in Start and rebuilt whenever the screen
 * size changes. The camera size and mesh scale are matched at fight start and again after each
 * resize. A tint can be set through a property block applied to the mesh renderer.
 */
using UnityEngine;
using System.Threading.Tasks;
using BeastBreaker;

public class BeastShadow : MonoBehaviour
{
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Camera shadowCamera;
    [SerializeField] private MeshRenderer meshRenderer;

    private MaterialPropertyBlock _matBlock;
    /// <summary>
    /// The block is created on first use and reused afterwards.
    /// </summary>
    public MaterialPropertyBlock matBlock
    {
        get
        {
            if (_matBlock == null)
            {
                _matBlock = new MaterialPropertyBlock();
            }

            return _matBlock;
        }
    }

    private static readonly int Tint = Shader.PropertyToID("_Tint");
    public Color color
    {
        set
        {
            matBlock.SetColor(Tint, value);
            // The block has to be applied to the renderer again for the new tint to show.
            meshRenderer.SetPropertyBlock(matBlock);
        }
    }

    RenderTexture renderTexture;

    private void Start()
    {
        AllocateRenderTexture();

        FightManager.I.onFightStart += OnFightStart;
        Galnefen.PlatformState.onChangeScreenSize += OnChangeScreenSize;
    }

    private void OnDestroy()
    {
        DeallocateRenderTexture();

        if (FightManager.I != null)
            FightManager.I.onFightStart -= OnFightStart;

        Galnefen.PlatformState.onChangeScreenSize -= OnChangeScreenSize;
    }

    async Task OnFightStart()
    {
        UpdateCameraSize();
    }

    private void AllocateRenderTexture()
    {
        // Sized to the current screen in pixels, with a 32-bit depth buffer.
        renderTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.Default);
        shadowCamera.targetTexture = renderTexture;
        meshRenderer.material.SetTexture("_MainTex", renderTexture);
    }

    private void DeallocateRenderTexture()
    {
        renderTexture.Release();
        Destroy(renderTexture);
        renderTexture = null;

        if (shadowCamera != null)
            shadowCamera.targetTexture = null;
    }

    private void UpdateCameraSize()
    {
        float camOrthoSize = mainCamera.orthographicSize;

        shadowCamera.orthographicSize = camOrthoSize;

        float aspectRatio = (float)Screen.width / (float)Screen.height;
        // Example: an orthographic size of 5 at 16:9 gives a scale of about 17.78 by 10, the world
        // size of the main camera's view.
        transform.localScale = new Vector3(camOrthoSize * aspectRatio * 2f, camOrthoSize * 2f, 1f);
    }

    private void OnChangeScreenSize()
    {
        // The old texture is released before a new one is allocated at the new screen size.
        DeallocateRenderTexture();
        AllocateRenderTexture();
        UpdateCameraSize();
    }
}
