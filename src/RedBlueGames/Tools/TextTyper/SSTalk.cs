/*
 * Plays a character's lines one at a time through a TextTyper, advancing on presses of the Click
 * input action. ShowScript is a coroutine that copies serif into the dialogueLines queue. For each
 * line it sets the face sprite, logs the line to GameTemp.serifLog and types it, then waits for
 * clicks; a click while the line is still typing skips it to the full text. When the queue runs
 * dry it checks whether serif now refers to a different array; if so it refreshes name and icon
 * and drains the queue again. OnDisable stops whatever TalkController.enumerator holds, and
 * ShowScript clears that field when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RedBlueGames.Tools.TextTyper;
using System;
using DG.Tweening;

namespace RedBlueGames.Tools.TextTyper
{
    public class SSTalk : MonoBehaviour
    {
        TalkController TalkController;

        public DialogueLine[] serif;
        public DialogueLine[] oldSerif;
        public List<DialogueLine> dialogueLines=new();
        public TextTyper TextTyper;
        public TMPro.TextMeshProUGUI Name;
        public string n;
        public Sprite iconSprite;
        public UnityEngine.UI.Image Image;
        public UnityEngine.UI.Image faceImage;
        public RectTransform faceRect;
        UnityEngine.InputSystem.PlayerInput PlayerInput;
        UnityEngine.InputSystem.InputAction talkAction;
        /// <summary>
        /// Id given to the face fade tween so OnDestroy can pass it to GameController.TweenKiller.
        /// </summary>
        private string ID = "talk";

        private void Awake()
        {
            PlayerInput = FindAnyObjectByType<UnityEngine.InputSystem.PlayerInput>();
            TalkController = FindFirstObjectByType<TalkController>();
        }
        private void OnDestroy()
        {
            GameController.TweenKiller(ID);
        }
        private void OnDisable()
        {
            // Stops a ShowScript still in progress; clearing the field matches what ShowScript
            // does when it finishes normally.
            if(TalkController.enumerator != null)
            {
                StopCoroutine(TalkController.enumerator);
                TalkController.enumerator = null;
            }
        }


        private void SetSerifData()
        {
            if(Name != null)
            {
                Name.text = n;
            }
            if (Image != null)
            {
                Image.sprite = iconSprite;
            }

            // Holds the array reference that ShowScript later compares serif against to notice a
            // new array being assigned.
            oldSerif = serif;
        }

        public IEnumerator ShowScript()
        {
            SetSerifData();

            for (int i = 0; i < serif.Length; i++)
            {
                dialogueLines.Add(serif[i]);
            }

            bool isSerifChanged;
            do
            {
                while(dialogueLines.Count != 0)
                {
                    // Lines are taken from the front, so they play in serif order; other code can
                    // also add to the public list while this runs.
                    DialogueLine dialogueLine = dialogueLines.GetAndRemove(0);

                    string line = dialogueLine.serifText;

                    FaceChange(dialogueLine.face);

                    // Logged as the speaker name, a newline, then the text, before typing starts.
                    GameTemp.serifLog.Add(n + ":\n" + line);

                    TextTyper.TypeText(line);

                    // If the line is still typing after this click, it is skipped to the end and a
                    // second click is awaited; if typing had already finished, this click moves
                    // on.
                    yield return WaitBless();

                    if (TextTyper.IsTyping) 
                    {
                        TextTyper.Skip();
                        yield return WaitBless();
                    }

                    yield return new WaitWhile(() => TextTyper.IsTyping);
                }

                yield return WaitTalk();

                // This is a reference check. Editing serif's elements in place does not count as a
                // change; only assigning another array does.
                isSerifChanged = serif != oldSerif;
                if(isSerifChanged)
                {
                    // Only name, icon and oldSerif are refreshed here; the next pass plays
                    // whatever dialogueLines holds.
                    SetSerifData();
                }
            } while (isSerifChanged);

            yield return WaitTalk();

            TalkController.enumerator = null;
        }

        private void FaceChange(Sprite face)
        {
            if (faceImage != null)
            {
                faceImage.sprite = face;
                faceImage.type = UnityEngine.UI.Image.Type.Simple;
                faceImage.SetNativeSize();
                // Turns the sprite's pixel pivot into a 0 to 1 ratio, e.g. pivot (64, 0) on a 128
                // by 256 sprite gives (0.5, 0). A line without a face keeps the pivot.
                if (face != null)
                {
                    faceRect.pivot = new Vector2(faceImage.sprite.pivot.x / faceImage.sprite.rect.width, faceImage.sprite.pivot.y / faceImage.sprite.rect.height);
                }

                
                // The face fades in over 0.16 s only when it is fully transparent; a face already
                // visible just has its sprite swapped.
                if(faceImage.color.a == 0)
                {
                    DOTween.ToAlpha(
                    () => faceImage.color,
                    color => faceImage.color = color, 1, .16f).SetId(ID);
                }
                else
                    return;
            }
        }


        private IEnumerator WaitTalk()
        {
            // Waits for typing to end and for the queue to be empty.
            yield return new WaitWhile(() => TextTyper.IsTyping);
            yield return new WaitWhile(() => dialogueLines.Count > 0);
        }

        /// <summary>
        /// 一回クリック
        /// </summary>
        private IEnumerator WaitBless()
        {
            // WasPressedThisFrame is true on the press frame only, so WaitBless ends on the frame
            // after a click, once that click no longer reads as pressed.
            yield return new WaitUntil(() => CanTalk());
            yield return new WaitWhile(() => CanTalk());
        }
        public bool CanTalk()
        {
            // A click over a UI element never counts as talk input.
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return false;

            if(talkAction == null)
            {
                if (PlayerInput == null)
                    PlayerInput = FindAnyObjectByType<UnityEngine.InputSystem.PlayerInput>();

                // The action is looked up once and cached; a missing PlayerInput is searched for
                // again first.
                talkAction = PlayerInput.actions.FindAction("Click");
            }
            // While Time.timeScale is 0, clicks are ignored.
            return Time.timeScale != 0 &&
            talkAction.WasPressedThisFrame();
        }
    }
}
