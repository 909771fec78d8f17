using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class GimmickSetter : MonoBehaviour
{
    public UIHub UIHub;
    public Stage02Link Stage02Link;
    public Stage06Count Stage06Count;
    public Stage07Freeze Stage07Freeze;
    public GameObject linkPanel;

    /// <summary>
    /// Only stage 7 gets its freeze gimmick added at runtime, and it is given the hub it needs
    /// before its Start runs.
    /// </summary>
    void Start()
    {
        if (GameFlags.curFlag().stageNum == 7)
        {
            Stage07Freeze = gameObject.AddComponent<Stage07Freeze>();
            Stage07Freeze.UIHub = UIHub;
        }
    }
}
