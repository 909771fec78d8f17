/*
 * Keeps the last awakened Animator in a static field so FaceChange can set eye, mouth and option
 * from x, y and z.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RefFacer : MonoBehaviour
{
    private static Animator faceAnim;
    void Awake()
    {
        faceAnim = GetComponent<Animator>();
    }

    public static void FaceChange(Vector3Int parameter)
    {
        faceAnim.SetInteger("EyeInt", parameter.x);
        faceAnim.SetInteger("MouthInt", parameter.y);
        faceAnim.SetInteger("OptionInt",  parameter.z);
    }
}
