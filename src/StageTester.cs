/*
 * For testing, forces the current stage number to testStageNum and sets that stage's talk level to
 * 1 on Awake.
 */
using UnityEngine;

public class StageTester : MonoBehaviour
{
    public int testStageNum;

    private void Awake()
    {
        GameFlags.curFlag().stageNum = testStageNum;
        GameFlags.curFlag().stageTalkLv[GameFlags.curFlag().stageNum] = 1;
    }

}
