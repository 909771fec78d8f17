/*
 * Runs stage 6's periodic forced scroll. Every 8 seconds, until the result panel is shown, it
 * hides the console log behind a 3-2-1-0 countdown. It then plays a sound, scrolls the grid by one
 * and logs the event. count holds the enumerator that SubUIHub.Confirm stops and clears.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class Stage06Count : MonoBehaviour
{
    public IEnumerator count;

    public IEnumerator CountDownMove(UIHub UIHub)
    {
        while (!UIHub.SubUIHub.result.activeSelf)
        {
            yield return new WaitForSeconds(8.00f);
            UIHub.ConsoleLogger.countText.gameObject.SetActive(true);
            UIHub.ConsoleLogger.logParent.alpha = 0f;
            // There are four one-second ticks, so a full cycle takes about 12 seconds.
            for (int i = 3; i >= 0; i--)
            {
                UIHub.ConsoleLogger.countText.text = $"{i:0}";
                yield return new WaitForSeconds(1.00f);
            }
            // The result can appear during the countdown; breaking here puts the log back and skips
            // the scroll.
            if (UIHub.SubUIHub.result.activeSelf)
            {
                UIHub.ConsoleLogger.countText.gameObject.SetActive(false);
                UIHub.ConsoleLogger.logParent.alpha = 1f;
                break;
            }
            Move(UIHub);
        }
    }

    public void Move(UIHub UIHub)
    {
        UIHub.ConsoleLogger.countText.gameObject.SetActive(false);
        UIHub.ConsoleLogger.logParent.alpha = 1f;
        UIHub.StageController.PlaySE(UIHub.SE[0]);
        // At focus 0, it scrolls by −1 unless the current grid is already the first one, and in
        // that case nothing moves. At the last focus, or when the current grid is the focused one,
        // it scrolls by +1.
        if (GameFlags.curFlag().focusNum == 0)
        {
            if (UIHub.SecureActor.onGrid != UIHub.GridControllers[0])
            {
                UIHub.ButtonMethod.ScrollGrid(-1);
            }
        }
        else if (GameFlags.curFlag().focusNum == UIHub.TilePrefabs.Length - 1 || UIHub.SecureActor.onGrid == UIHub.GridControllers[GameFlags.curFlag().focusNum])
        {
            UIHub.ButtonMethod.ScrollGrid(1);
        }
        else
        {
            // Integer Range(-1, 1) returns −1 or 0, so the scroll is −1 or +1.
            var rand = Random.Range(-1, 1);
            UIHub.ButtonMethod.ScrollGrid(1 + rand * 2);
        }
        UIHub.ConsoleLogger.OutputLog("Count Down.");
    }
}
