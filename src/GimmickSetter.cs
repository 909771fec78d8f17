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
    /// Stages 2, 6 and 7 get their gimmick (link, countdown, freeze) added at runtime, given the
    /// hub it needs before its Start runs.
    /// </summary>
    void Start()
    {
        if (GameFlags.curFlag().stageNum == 2)
        {
            Stage02Link = gameObject.AddComponent<Stage02Link>();
            Stage02Link.UIHub = UIHub;
        }
        if (GameFlags.curFlag().stageNum == 6)
        {
            Stage06Count = gameObject.AddComponent<Stage06Count>();
        }
        if (GameFlags.curFlag().stageNum == 7)
        {
            Stage07Freeze = gameObject.AddComponent<Stage07Freeze>();
            Stage07Freeze.UIHub = UIHub;
        }
    }
}
