/*
 * Switches a manual between a contents view in menu[0] and a page view in menu[1], showing one
 * article at a time with the title at the same index in titles and a page sound.
 */
using UnityEngine;
using TMPro;

public class ManualController : MonoBehaviour
{
    public HomeController HomeController;
    public GameObject[] menu;
    public GameObject[] articles;
    public TextMeshProUGUI titleText;
    public string[] titles;

    public AudioSource AudioSource;
    public AudioClip pageSE;

    int currentPage;

    /// <summary>
    /// Resets to contents, so the manual reopens at page 0.
    /// </summary>
    void OnDisable() => OnMenu();

    //目次を閉じてページを開く
    public void OpenPage(int setPage)
    {
        if (!menu[1].activeSelf) OffMenu();

        ClosePage();
        currentPage = setPage;
        articles[setPage].SetActive(true);
        titleText.text = titles[setPage];
        AudioSource.PlayOneShot(pageSE);
    }

    //全ページを閉じる
    public void ClosePage()
    {
        for (int i = 0; i < articles.Length; i++)
        {
            articles[i].SetActive(false);
        }
    }

    //ページ移動
    public void MovePage(int dir)
    {
        // From contents, dir 1 opens the first page and any other dir the last; otherwise paging
        // wraps, e.g. five articles, page 4 plus 1 gives 5, opening page 0.
        if (!menu[1].activeSelf) {
            if (dir == 1) OpenPage(0);
            else OpenPage(articles.Length - 1);
        }else if (currentPage + dir < 0) {
            OpenPage(articles.Length - 1);
        }else if (currentPage + dir >= articles.Length) {
            OpenPage(0);
        }else {
            OpenPage(currentPage + dir);
        }
    }

    public void OffMenu()
    {
        menu[0].SetActive(false);
        menu[1].SetActive(true);
    }

    public void OnMenu()
    {
        currentPage = 0;
        ClosePage();
        menu[0].SetActive(true);
        menu[1].SetActive(false);
    }
    public void CloseManual()
    {
        // From a page this returns to contents; from contents it leaves via HomeController if set.
        if (menu[1].activeSelf) OnMenu();
        else if (HomeController != null) HomeController.ReturnButton();
        else gameObject.SetActive(false);
    }
}
