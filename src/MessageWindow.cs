/*
 * Shows a modal panel built from three content groups: message text, progress bar and a button
 * pair. Other classes read messageOn to ignore input while it is open. SetConfirm and SetProgress
 * fill the groups and wire the buttons by Message key. Closing hides the groups and clears the
 * listeners.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MessageWindow : MonoBehaviour
{
    public HomeController HomeController;

    public GameObject messagePanel;
    /// <summary>
    /// Group indexes: 0 message text, 1 progress bar, 2 buttons.
    /// </summary>
    public GameObject[] contents; // 0メッセージ、1進行度、2ボタングループ

    public UnityEngine.UI.Button[] btns;
    public TextMeshProUGUI[] btnTexts;
    public UnityEngine.UI.Image progressFill;

    public TextMeshProUGUI messageText;

    public bool messageOn;

    string ID = "home";

    public void ActivateMessage(bool tf)
    {
        // Listeners are removed on close so that handlers added by SetToEvent do not pile up
        // across openings.
        if (!tf)
        {
            ActivateContents(0, false);
            ActivateContents(1, false);
            ActivateContents(2, false);
            btns[0].onClick.RemoveAllListeners();
            btns[1].onClick.RemoveAllListeners();
        }

        messageOn = tf;
        messagePanel.SetActive(tf);
    }

    void ActivateContents(int i, bool tf)
    {
        contents[i].SetActive(tf);
    }

    public void SetConfirm(Message type, string message)
    {
        // The panel is opened only if hidden, so an open message is replaced without a reset.
        if (!messagePanel.activeSelf)
            ActivateMessage(true);

        SetMessage(message, true);
        SetButton(type, true);
    }

    public void SetProgress(string message1, string message2)
    {
        // The fill resets to zero so each progress run starts empty.
        progressFill.fillAmount = 0.0f;

        ActivateMessage(true);
        ActivateContents(1, true);
        SetMessage(message1, true);

        // The fill tweens from 0 to 1 over one second. After a further 0.5 seconds, unaffected by
        // time scale, the bar hides, the second message appears with FirstAct buttons. Both tweens
        // carry the id "home".
        DOTween.To(() => progressFill.fillAmount,
            (num) => { progressFill.fillAmount = num; },
            1.0f, 1.0f)
            .OnComplete(() => {
                DOVirtual.DelayedCall(0.5f, () => {
                    ActivateContents(1, false);
                    SetMessage(message2, true);
                    SetButton(Message.FirstAct, true);
                }, true).SetId(ID);
            })
            .SetId(ID);

        

    }

    void SetMessage(string message, bool tf = true)
    {
        messageText.text = message;
        ActivateContents(0, tf);
    }

    void SetButton(Message key = Message.None, bool tf = true)
    {
        ActivateContents(2, tf);
        switch (key)
        {
            // Button labels follow the key, with yes and no as the default.
            case Message.FirstAct: btnTexts[0].text = "起動"; btnTexts[1].text = "いいえ"; break;
            case Message.Call: btnTexts[0].text = "応える"; btnTexts[1].text = "あとで"; break;
            default: btnTexts[0].text = "はい"; btnTexts[1].text = "いいえ"; break;
        }

        SetToEvent(key);
    }

    void SetToEvent(Message key)
    {
        switch (key)
        {
            // FirstAct wires both buttons, Call and Spend only the first; any other key adds no
            // listener here.
            case Message.FirstAct:
                btns[0].onClick.AddListener(() => { HomeController.GoEvent(); });
                btns[1].onClick.AddListener(() => { HomeController.MenuOpen((int)HomeMenu.フロント); });
                break;
            case Message.Call:
                btns[0].onClick.AddListener(() => { HomeController.GoEvent(); });
                break;
            case Message.Spend:
                btns[0].onClick.AddListener(() => { HomeController.AnalyzeHome.SpendScore(); });
                break;
    
    }
    }
}
