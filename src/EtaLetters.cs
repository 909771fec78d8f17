/*
 * Keeps moving this object to a random local position and showing a random entry of letters,
 * pausing 2 to 6 seconds between changes.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Random = UnityEngine.Random;

public class EtaLetters : MonoBehaviour
{
    public string[] letters;
    public TextMeshProUGUI text;
    private void Start()
    {
        StartCoroutine(RandomLetter());
    }

    IEnumerator RandomLetter()
    {
        while (gameObject != null)
        {
            // Integer Random.Range excludes its maximum, so x runs from 20 to 99 and y from -220
            // to 219.
            transform.localPosition = new Vector3(Random.Range(20, 100), Random.Range(-220, 220));
            text.text = letters[Random.Range(0, letters.Length)];
            yield return new WaitForSeconds(Random.Range(2.00f, 6.00f));
        }
    }
}
