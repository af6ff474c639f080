/*
 * An empty beast component with no members or behavior.
 */
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class BeastBoneSetup : MonoBehaviour
    {
    }
}
