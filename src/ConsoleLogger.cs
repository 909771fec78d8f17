/*
 * Stores log lines in the hub's shared list and shows them through four rotating typewriter slots.
 * SetLogEx appends only the lines added since its previous call to the full console text.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ConsoleLogger : MonoBehaviour
{
    public UIHub UIHub;
    public LogObj[] LogObjs;
    public CanvasGroup logParent;
    public TextMeshProUGUI countText;
    private int count;
    private int oldLogCount;
    string allLine;

    public void OutputLog(string line)
    {
        UIHub.consleLineLog.Add(line);
        StartCoroutine(ShowScript(line));
    }

    public void SetLogEx()
    {
        // oldLogCount counts the lines already in allLine, so repeated calls never add the same
        // line twice.
        for (int i = oldLogCount; i < UIHub.consleLineLog.Count; i++)
        {
            allLine += UIHub.consleLineLog[i] + "\n";
        }
        oldLogCount = UIHub.consleLineLog.Count;
        UIHub.SubUIHub.consoleLine.text = allLine;

    }

    IEnumerator ShowScript(string line)
    {
        if (count != 0)
        {
            // Each new line waits until the previous slot finishes typing, so lines appear one
            // after another.
            yield return new WaitWhile(() => LogObjs[(count - 1) % 4].TextTyper.IsTyping);
        }
        // From the fifth line on, the reused slot is moved to the last sibling position and
        // cleared before it types. For example, count 5 clears slot 1 and then types into slot 1.
        if (count >= 4)
        {
            LogObjs[(count - 4) % 4].logTextObj.transform.SetSiblingIndex(LogObjs.Length - 1);
            LogObjs[(count - 4) % 4].logText.text = "";
        }
        LogObjs[count % 4].TextTyper.TypeText(line);
        count++;
        yield return new WaitWhile(() => LogObjs[count % 4].TextTyper.IsTyping);
    }
}
