/*
 * Runs a question-and-answer chat screen with three question slots. Awake seeds each slot with a
 * random chapter parsed into elements, each holding a question and its answer lines. OpenChat
 * plays a talk, waits for it, then shows every slot's current question. ChatTalk plays the answer
 * for a slot's current element. ChatSeed then advances that slot, seeds a new chapter once all its
 * elements are used, and reopens the questions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class QAScripter : MonoBehaviour
{
    public TalkController TalkController;
    public GameObject qArea;
    public GameObject serifWindow;
    public TextMeshProUGUI[] qText;
    public TextMeshProUGUI aText;
    /// <summary>
    /// chat, slotPhrases and slotChapters are all indexed by slot, 0 to 2.
    /// </summary>
    ChatData[] chat = new ChatData[3];
    private int[] slotPhrases = new int[3];
    private int[] slotChapters = new int[3];

    private void Awake()
    {
        TalkController.ReadChat();
        for (int i = 0; i < 3; i++)
        {
            ReadChatSeed(i);
        }
        MusicSetting.PlayMusic(BGMName.ポップ);
    }

    private void Start()
    {
        StartCoroutine(OpenChat(0));
    }

    IEnumerator OpenChat(int i)
    {
        // The question area stays hidden while the talk plays and comes back only after WaitBless
        // returns.
        qArea.SetActive(false);
        serifWindow.SetActive(true);
        TalkController.Talk(i);
        yield return TalkController.WaitBless();
        // The question texts are refreshed after each talk, so every slot shows the element at its
        // current chatLv.
        for (int j = 0; j < 3; j++)
        {
            chat[j].chatText.text = chat[j].chatElements[chat[j].chatLv].question;
        }
        serifWindow.SetActive(false);
        qArea.SetActive(true);
    }

    void ReadChatSeed(int i)
    {
        int rand = 0;
        // Because slotPhrases starts all zero, rand is rerolled until it differs from every stored
        // value, so phrase 0 is never picked; if there are too few chapters this loops forever.
        while (System.Array.IndexOf(slotPhrases, rand) >= 0)
        {
            rand = Random.Range(0, GameBase.TalkEvent.chatN.Length);
        }
        slotPhrases[i] = rand;
        chat[i] = new ChatData
        {
            chatElements = new List<TalkElements>(),
            chatText = qText[i],
            chatLv = 0
        };
        // The chapter is drawn from 1 to chatN.Length-1 and must differ from every stored chapter.
        // On a reseed this includes the slot's own previous chapter, so the slot always gets a
        // different chapter.
        int chapter;
        do
        {
            chapter = Random.Range(1, GameBase.TalkEvent.chatN.Length);
        } while (slotChapters.Contains(chapter));
        slotChapters[i] = chapter;
        ReadChatDetail(chapter, slotPhrases[i], Route.NA, chat[i].chatElements);
    }

    public void ChatTalk(int i)
    {
        aText.text = "";
        qArea.SetActive(false);
        serifWindow.SetActive(true);
        TalkController.SSTalk.n = chat[i].chatElements[chat[i].chatLv].ownerName;
        TalkController.TalkSounds.printSoundEffect = chat[i].chatElements[chat[i].chatLv].ownerVoice;
        TalkController.SSTalk.iconSprite = chat[i].chatElements[chat[i].chatLv].ownerIcon;
        TalkController.SSTalk.serif = chat[i].chatElements[chat[i].chatLv].serifs;
        TalkController.enumerator = ChatSeed(i);
        GameTemp.serifLog.Add(TalkController.SSTalk.n + ":\n" + TalkController.SSTalk.serif);
        StartCoroutine(TalkController.enumerator);
    }

    IEnumerator ChatSeed(int i)
    {
        yield return TalkController.SSTalk.ShowScript();
        // For example, a chapter with 3 sections gives 3 elements. After the third answer, chatLv
        // reaches 3, so the slot is reseeded and starts again at 0.
        chat[i].chatLv++;
        if (chat[i].chatLv >= chat[i].chatElements.Count)
        {
            ReadChatSeed(i);
            chat[i].chatLv = 0;
        }
        yield return OpenChat(1);
    }

    void ReadChatDetail
    (
        int chapter,
        int phrase,
        Route route,
        List<TalkElements> chatList
    )
    {
        chatList.Clear();
        // The chapter text is split in layers. separator yields sections, one element each.
        // speaker divides the question from the answer. bless divides the answer into lines. face
        // divides each line into a face index and its text.
        string[] sections = GameBase.TalkEvent.chatN[chapter].text.Split(TalkController.separator, System.StringSplitOptions.None);
        for (int s = 0; s < sections.Length; s++)
        {
            var talkElement = new TalkElements();
            string[] scriptOnePhrase = sections[s].Split(TalkController.speaker, System.StringSplitOptions.None);
            CharaFile chara = GameBase.charaDict["ディー"];
            // Every element is voiced and drawn as the ディー character, whatever the section
            // contains.
            talkElement.question = scriptOnePhrase[0];
            talkElement.ownerName = chara.displayName;
            talkElement.ownerVoice = chara.voice;
            talkElement.ownerIcon = chara.icon;
            string[] script = scriptOnePhrase[1].Split(TalkController.bless, System.StringSplitOptions.None);
            var serifs = new List<DialogueLine>();
            for (int k = 0; k < script.Length; k++)
            {
                string[] eachScript = script[k].Split(TalkController.face, System.StringSplitOptions.None);
                // Each answer line must contain the face separator and start with an integer index
                // into chara.face; otherwise the indexing or Convert.ToInt32 throws.
                var serifElement = new DialogueLine
                {
                    serifText = eachScript[1],
                    face = chara.face[System.Convert.ToInt32(eachScript[0])]
                };
                serifs.Add(serifElement);
            }
            talkElement.serifs = serifs.ToArray();
            chatList.Add(talkElement);
        }
    }

    public void CloseChat()
    {
        FadeManager.FadeName("Home");
    }
}
