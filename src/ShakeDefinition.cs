using UnityEngine;

// A camera shake asset, handed to WorldCamera.I.shaker.Shake. The shake is display only: nothing
// in the fight reads it back. Global namespace, as its users reach it without importing one.
[CreateAssetMenu]
public class ShakeDefinition : ScriptableObject
{
}
