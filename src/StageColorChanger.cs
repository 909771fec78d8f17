/*
 * Recolours the stage UI for a grid's security level by writing two colours into three materials
 * and assigning them to the background, the binarized images and the transparent images.
 * SetSecureStage records the level on the grid, recolours the UI and has every block react to the
 * change. BlueScreen overrides the palette and, when turned off, restores the focused grid's
 * palette. With no level, DefaultColor takes the materials off again.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StageColorChanger : MonoBehaviour
{
     public Material[] materials;//背景→文字→透明の順に格納されてゐます。
    public Material transparent;
    
    public UIHub UIHub;

    [Header("以下は3択")]
    public Image BGImage;
    public Color BGColor;
    public GameObject blockParent;
    public GameObject[] binarizeParent;
    public Image[] binarizeImage;
    public Image[] transparentImage;
    public Color[] transColor;
    public TextMeshProUGUI[] oneText;

    public Color scrreenColor;

    public GlitchFx GlitchFx;

    public void SetSecureStage(Secure cur, GridController grid) {
        grid.onSecure = cur;
        SetStageUIColor(cur);
        SetBlockToSecureHP(grid);
    }

    /// <summary>
    /// Raises glitch intensity and drops it to 0.01 after 0.2 seconds. A second flash within that
    /// time is cut short by the first call's reset.
    /// </summary>
    public void GlitchFlash(float f = 0.04f) {
        GlitchFx.intensity = f;
        DOVirtual.DelayedCall(0.2f, () => { GlitchFx.intensity = 0.01f; });
    }
    
    public void BlueScreen(bool tf) {
        if (tf) {
            // Every image holding these materials changes at once, since the same Material objects
            // are assigned to all of them.
            materials[0].SetColor("_ZeroColor", scrreenColor);
            materials[0].SetColor("_OneColor", scrreenColor);
            
            materials[1].SetColor("_ZeroColor", scrreenColor);
            materials[1].SetColor("_OneColor", Color.white);
            materials[2].SetColor("_ZeroColor", scrreenColor);
            materials[2].SetColor("_OneColor", scrreenColor);

            for (int i = 0; i < oneText.Length; i++) {
                // The text takes the text material's one-colour, which is white here.
                oneText[i].color = materials[1].GetColor("_OneColor");
            }
            
            BGImage.material = materials[0];
            BGImage.color = Color.white;

            for (int k = 0; k < binarizeParent.Length; k++) {
                foreach (var img in binarizeParent[k].GetComponentsInChildren<Image>(true)) {
                    img.material = materials[1];
                }
            }

            for (int k = 0; k < binarizeImage.Length; k++) {
                binarizeImage[k].material = materials[1];
            }

            for (int i = 0; i < transparentImage.Length; i++) {
                transparentImage[i].material = materials[2];
                transparentImage[i].color = Color.white;
            }
        }
        else {
            // Turning it off restores the palette of the focused grid's level, which falls back to
            // DefaultColor when the level is None.
            SetStageUIColor(UIHub.GridControllers[GameFlags.curFlag().focusNum].onSecure);
        }
    }

    public void SetStageUIColor(Secure cur) {
        if (cur != Secure.None) {
            // A level whose value is 2 reads Secures[1].
            var curSet = GameBase.IroiroEvent.Secures[(int)cur-1];//0を飛ばして設定できる可能性があるから
            materials[0].SetColor("_ZeroColor", curSet.ZeroColor);
            materials[0].SetColor("_OneColor", curSet.BGColor);

            materials[1].SetColor("_ZeroColor", curSet.ZeroColor);
            materials[1].SetColor("_OneColor", curSet.OneColor);

            materials[2].SetColor("_ZeroColor", curSet.ZeroColor);
            // Both colours of the transparent material are the zero colour, so those images show
            // one flat colour.
            materials[2].SetColor("_OneColor", curSet.ZeroColor);

            for(int i = 0; i < oneText.Length;i++) {
                oneText[i].color = materials[1].GetColor("_OneColor");
            }

            BGImage.material = materials[0];
            BGImage.color = Color.white;

            for (int k = 0; k < binarizeParent.Length; k++) {
                foreach (var img in binarizeParent[k].GetComponentsInChildren<Image>(true)) {
                    img.material = materials[1];
                }
            }

            for (int k = 0; k < binarizeImage.Length; k++) {
                binarizeImage[k].material = materials[1];
            }

            for (int i = 0; i < transparentImage.Length; i++) {
                transparentImage[i].material = materials[2];
                transparentImage[i].color = Color.white;
            }
        }
        else {
            DefaultColor();
        }
    }

    private void DefaultColor() {
        for (int i = 0; i < oneText.Length; i++) {
            oneText[i].color = Color.white;
        }

        // A null material puts the image back on Unity's default UI material.
        BGImage.material = null;
        BGImage.color = BGColor;

        for (int i = 0; i < binarizeParent.Length; i++) {
            foreach (var img in binarizeParent[i].GetComponentsInChildren<Image>(true)) {
                if (img != null) img.material = null;
            }
        }

        for (int i = 0; i < binarizeImage.Length; i++) {
            binarizeImage[i].material = null;//アルファ値があるから透明でも数字微妙に見えちゃう。
        }

        for (int i = 0; i < transparentImage.Length; i++) {
            transparentImage[i].material = transparent;
            // transColor is read by the same index, so it needs at least as many entries as
            // transparentImage.
            transparentImage[i].color = transColor[i];
        }
    }

    public void SetBlockToSecureHP(GridController grid) {
        // Uses the BlockCommons array that GridController.SetBlock fills.
        for(int i = 0;i < grid.BlockCommons.Length;i++) {
            if(grid.BlockCommons[i] != null) {
                grid.BlockCommons[i].OnSecureChange();
            }
        }
    }

    public void SetBlockRendererActive(GridController grid, bool isActive = true, bool visual = false) {
        // includeInactive is true, so hidden sprites are reached too.
        if (grid != null && grid.gameObject.GetComponentsInChildren<SpriteRenderer>(true) is {} sprites) {
            foreach (var sprite in sprites) {
                // With visual set to true the renderers stay as they are, and only touchability
                // follows isActive.
                if (!visual)
                    sprite.enabled = isActive;
                if (sprite.gameObject.GetComponent<BlockCommon>() != null)
                    sprite.gameObject.GetComponent<BlockCommon>().touchable = isActive;
            }
        }
    }
}
