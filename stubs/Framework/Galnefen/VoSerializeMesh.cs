// Stand-in for the Galnefen framework's VoSerializeMesh (framework not available here): base of components that
// build a mesh (its colours are built on Awake) and, in the editor, save it as an asset. Headless there is no asset saving.
using UnityEngine;

namespace Galnefen
{
    public class VoSerializeMesh : MonoBehaviour
    {
        public MeshFilter meshFilter;
        public MeshRenderer meshRenderer;

        public Mesh mesh => meshFilter != null ? meshFilter.sharedMesh : null;

        public virtual void Awake()
        {
            if (meshFilter == null)
            {
                meshFilter = GetComponent<MeshFilter>();
            }
            if (meshRenderer == null)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }
            RebuildColors();
        }

        public virtual void RebuildColors()
        {
        }

        // Editor only: writes the mesh asset.
        public void SaveMesh()
        {
        }
    }
}
