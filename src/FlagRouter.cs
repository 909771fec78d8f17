/*
 * Works out which stages are open from saved flags, collected flagments and known scenes.
 * FrontStage counts open stages from index 0. StageActivater reports which of two requirements is
 * still missing: the stage flag or the necessary items. GetNecessary, EventPassed and NoEvent each
 * test one condition, and all of them read GameFlags.curFlag().
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FlagRouter : MonoBehaviour
{
    #region StageActivant
    public static int FrontStage()
    {
        int openCount = 0;
        // Counting stops at the first closed stage. If stages 0 and 1 are open and 2 is closed,
        // the result is 2 even when 3 is open.
        for (int i = 0; i < GameFlags.curFlag().stageFlags.Length; i++)
        {
            if (StageActivater(i) == Terms.None && EventPassed(i) && NoEvent(i))
            {
                openCount = openCount + 1;
            }
            else
            {
                break;
            }
        }

        return openCount;
    }

    public static Terms StageActivater(int i)
    {
        // Stage 10 can only open between the two named scenes; before the first or after the
        // second it reports Both.
        if (i == 10)
        {
            if (GameController.isSceneKnown(EventName.対話_あるいは示唆)
                && !GameController.isSceneKnown(EventName.回想_イータとフェリカ))
            {
                if (!GameFlags.curFlag().stageFlags[i] && !GetNecessary(i))
                {
                    return Terms.Both;
                }

                if (!GameFlags.curFlag().stageFlags[i])
                {
                    return Terms.Anchor;
                }

                if (!GetNecessary(i))
                {
                    return Terms.Analyze;
                }

                return Terms.None;
            }
            else
            {
                return Terms.Both;
            }
        }
        else
        {
            // Both means neither requirement is met, Anchor means only the stage flag is missing,
            // and Analyze means only the necessary items are missing.
            if (!GameFlags.curFlag().stageFlags[i] && !GetNecessary(i))
            {
                return Terms.Both;
            }
            
            if (!GameFlags.curFlag().stageFlags[i])
            {
                return Terms.Anchor;
            }

            if (!GetNecessary(i))
            {
                return Terms.Analyze;
            }

            return Terms.None;
        }
    }

    static bool GetNecessary(int i)
    {
        // With no listed items, a stage only needs to be at most one past frontStage, so
        // frontStage 2 allows stages up to 3.
        if (GameBase.StageInfo[i].necessary.Length == 0)
        {
            return (i <= GameFlags.curFlag().frontStage + 1);
        }
        else
        {
            var hasAll = true;
            for (int i2 = 0; i2 < GameBase.StageInfo[i].necessary.Length; i2++)
            {
                if (!GameFlags.curFlag().gottenFlag.Contains(GameBase.StageInfo[i].necessary[i2]))
                {
                    hasAll = false;
                    break;
                }
            }

            return hasAll;
        }
    }

    public static bool EventPassed(int i)
    {
        var allPassed = true;
        // A stage with no required events counts as passed.
        if (GameBase.StageInfo[i].passed.Length != 0)
        {
            for (int i2 = 0; i2 < GameBase.StageInfo[i].passed.Length; i2++)
            {
                if (!GameController.isSceneKnown(GameBase.StageInfo[i].passed[i2].eventName))
                {
                    allPassed = false;
                    break;
                }
            }
        }

        return allPassed;
    }

    public static bool NoEvent(int i)
    {
        if (i < GameFlags.curFlag().frontStage + 1)
        {
            return true;
        }
        else if (i == GameFlags.curFlag().frontStage + 1 && GameFlags.curFlag().waitEvent.Count == 0)
        {
            return true;
        }

        return false;
    }
    #endregion
}
