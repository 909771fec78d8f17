/*
 * Shows tips as clickable balloons: Start caches scene objects in static fields, then any code can
 * call BalloonFlow to record a tip once in the current flags and spawn its balloon, whose click
 * opens the detail panel.
 */
using UnityEngine;
using TMPro;
using System.Linq;

public class TipsSetter : MonoBehaviour
{
    static Transform parent;
    static TextMeshProUGUI tipsName;
    static TextMeshProUGUI tipsText;
    static GameObject detailObj;
    static TipsHome TipsHome;

    /// <summary>
    /// Expects child 0 to hold balloons and child 1 the detail panel, with name and text at its
    /// children 1 and 2; BalloonFlow needs this run first.
    /// </summary>
    void Start(){
        parent = transform.GetChild(0);
        detailObj = transform.GetChild(1).gameObject;
        tipsName = detailObj.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        tipsText = detailObj.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        TipsHome = FindFirstObjectByType<TipsHome>();
    }

    public static void BalloonFlow(Tips tipsName){
        TipsInfo info = GameBase.IroiroEvent.Tips.First(x => x.tipsName == tipsName);
        if (GameFlags.curFlag().gottenTips.Contains(info) == false){
            GameFlags.curFlag().gottenTips.Add(info);
            TipsHome.SetOneTip(GameFlags.curFlag().gottenTips.IndexOf(info), info);
        }
            // A balloon spawns on every call, even for a tip already gotten.
            GameObject newObj = Instantiate(GameBase.IroiroEvent.balloonObj, parent);
            newObj.GetComponentInChildren<TextMeshProUGUI>().text = info.dispName.ToString();
            newObj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate {OpenDetail(info);});
    }

    static void OpenDetail(TipsInfo tipsInfo){
            parent.root.GetComponent<AudioSource>().PlayOneShot(GameBase.IroiroEvent.SE[0]);
            tipsName.text = tipsInfo.dispName.ToString();
            tipsText.text = tipsInfo.tipsText;
            detailObj.SetActive(true);
    }
    public void CloseDetail(){
            detailObj.SetActive(false);
    }
}
