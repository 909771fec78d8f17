/*
 * Drives stage 7's freeze cycle, which starts with the blue screen on and counts the calls to
 * FreezeCount. On counts 3, 7, 11 and so on, it runs a turn-count step, clears the blue screen,
 * logs a restart and fires clearFreeze once. On counts 4, 8 and so on, the blue screen returns.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.Events;

public class Stage07Freeze : MonoBehaviour
{
    public UnityEvent clearFreeze = new UnityEvent();
    public int counter;
    public UIHub UIHub;

    private void Start()
    {
        UIHub.StageColorChanger.BlueScreen(true);
    }

    public IEnumerator FreezeCount()
    {
        counter++;
        if (counter % 4 == 3)
        {
            UIHub.StageController.TurnCountSeed(true);
            UIHub.StageColorChanger.BlueScreen(false);
            UIHub.ConsoleLogger.OutputLog("Forced Restart.");
            // Waits one frame before invoking; the listeners are removed afterward, so each one
            // fires only once.
            yield return null;
            clearFreeze.Invoke();
            clearFreeze.RemoveAllListeners();
        }
        else if (counter % 4 == 0)
        {
            UIHub.StageColorChanger.BlueScreen(true);
        }
    }
}
