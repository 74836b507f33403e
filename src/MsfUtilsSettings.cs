/*
 * Declares a component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class MsfUtilsSettings : MonoBehaviour
{
}
