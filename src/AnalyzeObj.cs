using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AnalyzeObj : MonoBehaviour
{
    public AnalyzeHome AnalyzeHome;
    public FlagmentInfo info;
    public int flagNum;

    public TextMeshProUGUI nameText;
    public Image icon;
    public Button btn;

    public Color gottenColor;

    /// <summary>
    /// Start runs after the fields are set by AnalyzeHome, so info and flagNum are ready when the
    /// label and the click handler are built.
    /// </summary>
    private void Start()
    {
        nameText.text = info.flagName + " - " + info.flagCost.ToString("0") + "pt";
        icon.sprite = info.flagIcon;
        btn.onClick.AddListener(() => { AnalyzeHome.OpenDetail(flagNum); });
        // The first OnEnable ran before info was set, so a fragment already gotten gets its look
        // here.
        OnEnable();
    }

    /// <summary>
    /// OnEnable runs again each time a filter shows the row, so a fragment bought since the last
    /// showing gets its gotten look.
    /// </summary>
    private void OnEnable()
    {
        if (GameFlags.curFlag().gottenFlag.Contains(info))
        {
            nameText.text = info.flagName; nameText.color = gottenColor;
        }
    }
}
