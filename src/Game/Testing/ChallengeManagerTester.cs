/*
 * Declares an empty MonoBehaviour that adds no behaviour to its GameObject.
 */
using UnityEngine;

namespace Game.Testing
{
    public class ChallengeManagerTester : MonoBehaviour
    {
    }
}
