using UnityEngine;

/// <summary>
/// Spins around the Z axis at rotateSpeed degrees per second.
/// </summary>
public class SimpleRotate : MonoBehaviour
{
    public float rotateSpeed = 360f;
    float atAngle;

    // Update is called once per frame
    void Update()
    {
        atAngle += rotateSpeed * Time.deltaTime;

        transform.rotation = Quaternion.AngleAxis(atAngle, Vector3.forward);
    }
}
