using UnityEngine;

/// <summary>
/// The stage's buttons: each runs its action and then invokes its talk hook in
/// GameBase.talkHookDict (the hooks StageTalker registers).
/// </summary>
public class ButtonMethod : MonoBehaviour
{
    public UIHub UIHub;
    /// <summary>
    /// Set when the confirm dialog hid the tutorial panel, so Confirm(false) shows it again.
    /// </summary>
    public bool isTutorial;

    /// <summary>
    /// dir -1 goes ahead to the next layer and 1 goes back; a move past either end is ignored.
    /// </summary>
    public void ScrollGrid(int dir)
    {
        int next = GameFlags.curFlag().focusNum - dir;
        if (next < 0 || next >= UIHub.TilePrefabs.Length)
        {
            return;
        }
        UIHub.StageController.GridFocus(dir);
        Hook(dir < 0 ? HookWard.GoAhead : HookWard.GoBack);
    }

    public void GoHome()
    {
        isTutorial = UIHub.SubUIHub.tutorial.activeSelf;
        UIHub.SubUIHub.tutorial.SetActive(false);
        UIHub.SubUIHub.confirm.SetActive(true);
        Hook(HookWard.GoHome);
    }

    public void ExecuteAlt() { UIHub.StageController.ItemController.ItemAlt(); Hook(HookWard.ExecuteAlt); }
    public void ExecuteBsc() { UIHub.StageController.ItemController.ItemBsc(); Hook(HookWard.ExecuteBsc); }
    public void ExecuteCtl() { UIHub.StageController.ItemController.ItemCtrl(); Hook(HookWard.ExecuteCtl); }
    public void ExecuteDee() { StartCoroutine(UIHub.StageController.ItemController.ItemDee()); Hook(HookWard.ExecuteDee); }
    public void EV_ExecuteAlt() { UIHub.StageController.ItemController.EVAlt(); Hook(HookWard.EV_ExecuteAlt); }
    public void EV_ExecuteBsc() { UIHub.StageController.ItemController.EVBsc(); Hook(HookWard.EV_ExecuteBsc); }
    public void EV_ExecuteCtl() { UIHub.StageController.ItemController.EVCtrl(); Hook(HookWard.EV_ExecuteCtl); }
    public void EV_ExecuteDee() { UIHub.StageController.ItemController.EVDee(); Hook(HookWard.EV_ExecuteDee); }
    public void TrashRecycle() { UIHub.StageController.ItemController.RecycleItem(); Hook(HookWard.TrashRecycle); }
    public void Trash() { UIHub.StageController.ItemController.TrashFlagments(); Hook(HookWard.AnyTrash); }
    public void TrashEV() { UIHub.StageController.ItemController.TrashEVFlagments(); Hook(HookWard.AnyTrash); }

    /// <summary>
    /// TrashRecycle and AnyTrash are never given a hookEvent, hence the null check.
    /// </summary>
    void Hook(HookWard ward)
    {
        GameBase.talkHookDict[ward].hookEvent?.Invoke();
    }
}
