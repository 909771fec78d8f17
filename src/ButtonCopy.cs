/*
 * An empty component type with no fields, methods or behavior.
 */
using UnityEngine;

public class ButtonCopy : MonoBehaviour
{
}
