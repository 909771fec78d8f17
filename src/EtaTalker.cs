/*
 * A clickable object that spawns 20 letter clones under the hub's letter parent while enabled and
 * destroys them when disabled. A click plays a sound, fires white particles, removes the clones
 * and starts the stage talker's final sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EtaTalker : MonoBehaviour,IPointerClickHandler
{
    private UIHub UIHub;
    public GameObject letterPrefab;
    private Transform parent;
    public GameObject ParticleObj;
    public GameObject subParticleObj;
    ParticleSystem Particle;
    List<GameObject> letterClones = new List<GameObject>();

    private void Awake()
    {
        // Unity runs Awake before OnEnable, so parent is already set when the clones are created.
        UIHub = FindFirstObjectByType<UIHub>();
        parent = UIHub.letterParent.transform;
    }

    void OnEnable()
    {
        for (int i = 0; i < 20; i++)
        {
            var letter = Instantiate(letterPrefab, parent);
            letterClones.Add(letter);
        }
    }
    void OnDisable()
    {
        foreach (var letter in letterClones)
        {
            Destroy(letter);
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        UIHub.StageController.PlaySE(UIHub.SE[12]);
        ParticlePlay();
        foreach (var letter in letterClones)
        {
            Destroy(letter);
        }
        StartCoroutine(UIHub.StageTalker.StageFinal());
    }
    public void ParticlePlay()
    {
        // Both the main and the sub particle systems are tinted white before Play, so the burst
        // and its sub-emissions start white.
        Particle = ParticleObj.GetComponent<ParticleSystem>();
        var main = Particle.main;
        main.startColor = Color.white;
        var subMain = subParticleObj.GetComponent<ParticleSystem>().main;
        subMain.startColor = Color.white;

        Particle.Play();
    }
}
